/*
 * Writes RatePercentBonus (50 by default) into CanonShootRateBonus on apply, and sets that global
 * back to 0 on unapply.
 */
using UnityEngine;

public class IncreaseCanonShootRateNode : TechTreeNode 
{
	public float RatePercentBonus = 50.0f;
	
	public IncreaseCanonShootRateNode()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.CanonShootRateBonus = RatePercentBonus;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.CanonShootRateBonus = 0;
	}
}
