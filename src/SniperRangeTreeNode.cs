/*
 * Writes RangePercent (33 by default) into SniperRangeBonus on apply, and resets that bonus to 0
 * on unapply.
 */
using UnityEngine;

public class SniperRangeTreeNode : TechTreeNode 
{
	public int RangePercent = 33;
	
	public SniperRangeTreeNode()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.SniperRangeBonus = RangePercent;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.SniperRangeBonus= 0;
	}
}
