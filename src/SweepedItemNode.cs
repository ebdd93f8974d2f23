/*
 * Writes SweepedCount (1 by default) into TurretSweepedCount or VanSweepedCount, chosen by
 * ItemTarget, and sets the same global to 0 on unapply.
 */
using UnityEngine;

public class SweepedItemNode : TechTreeNode 
{
	public CommonLoader.SpecialItem ItemTarget;
	public float SweepedCount = 1;
	
	public SweepedItemNode()
    {
	}
	
	public override void ApplyEffect()
	{
		// Only Turret and Van are handled; for any other ItemTarget, both methods leave every
		// global unchanged.
		if (ItemTarget == CommonLoader.SpecialItem.Turret)
		{
			GlobalsVariables.TurretSweepedCount = SweepedCount;
		}
		if (ItemTarget == CommonLoader.SpecialItem.Van)
		{
			GlobalsVariables.VanSweepedCount = SweepedCount;
		}
	}
	
	public override void UnApplyEffect()
	{
		if (ItemTarget == CommonLoader.SpecialItem.Turret)
		{
			GlobalsVariables.TurretSweepedCount = 0;
		}
		if (ItemTarget == CommonLoader.SpecialItem.Van)
		{
			GlobalsVariables.VanSweepedCount = 0;
		}
	}
}
