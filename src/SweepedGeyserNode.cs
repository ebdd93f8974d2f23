/*
 * Writes SweepedPercent (0.5 by default) into GeyserSweepedPercent on apply, and resets that
 * global to 0 on unapply.
 */
using UnityEngine;

public class SweepedGeyserNode : TechTreeNode 
{
	public float SweepedPercent = 0.5f;
	
	public SweepedGeyserNode()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.GeyserSweepedPercent = SweepedPercent;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.GeyserSweepedPercent= 0;
	}
}
