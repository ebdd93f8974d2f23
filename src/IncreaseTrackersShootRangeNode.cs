/*
 * Writes RatePercentBonus (50 by default) into TrackersShootRangeBonus on apply, and resets that
 * global to 0 on unapply.
 */
using UnityEngine;

public class IncreaseTrackersShootRangeNode : TechTreeNode 
{
	public float RatePercentBonus = 50.0f;
	
	public IncreaseTrackersShootRangeNode()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.TrackersShootRangeBonus = RatePercentBonus;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.TrackersShootRangeBonus = 0;
	}
}
