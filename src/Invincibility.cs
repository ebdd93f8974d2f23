/*
 * Writes InvicibilityLevel both to the Invincibility global and to PowerUpsLevel slot 2, and
 * unapplying sets both to 0, so the two values stay in step.
 */
using UnityEngine;

public class Invincibility : TechTreeNode 
{
	public int InvicibilityLevel;
	
	public Invincibility()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.Invincibility = InvicibilityLevel;
		GlobalsVariables.PowerUpsLevel[2] = InvicibilityLevel;
	}
	
	public override void UnApplyEffect()
	{
        GlobalsVariables.Invincibility = 0;
		GlobalsVariables.PowerUpsLevel[2] = 0;
	}
}
