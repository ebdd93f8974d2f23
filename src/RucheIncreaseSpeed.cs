/*
 * Sets HelicopterBombDuration to BombDurationFactor (2 by default) on apply and to 1 on unapply,
 * the same global that RucheIncreaseDuration writes.
 */
using UnityEngine;

public class RucheIncreaseSpeed : TechTreeNode
{
	public float BombDurationFactor = 2;
	
	public RucheIncreaseSpeed()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.HelicopterBombDuration = BombDurationFactor;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.HelicopterBombDuration = 1;
	}
}
