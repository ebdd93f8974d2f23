/*
 * Gives flying units a visibility test that accepts viewport positions up to 0.2 beyond each
 * screen edge.
 */
using UnityEngine;

public abstract class FlyingUnit : Unit {


	public bool IsOnScreen()
	{
		var screenPosition = Camera.main.WorldToViewportPoint(Position);
		if(screenPosition.x > -  0.2f && screenPosition.x < 1 + 0.2f && screenPosition.y < 1 + 0.2f && screenPosition.y > -0.2f)
		{
			return true;
		}
		return false;
		
	} 
}
