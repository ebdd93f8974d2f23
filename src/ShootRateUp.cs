/*
 * Sets ShootRateActivated and PowerUpsLevel slot 1 (to level 1) together on apply, and clears both
 * on unapply. ItemTarget and TargetUpgrade are not read.
 */
using UnityEngine;

public class ShootRateUp : TechTreeNode 
{		
	public CommonLoader.SpecialItem ItemTarget;
	public int TargetUpgrade = 0;
	
	public ShootRateUp()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.ShootRateActivated = true;
		GlobalsVariables.PowerUpsLevel[1] = 1;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.ShootRateActivated = false;
		GlobalsVariables.PowerUpsLevel[1] = 0;
	}
}
