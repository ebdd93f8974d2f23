/*
 * Writes SweepedPercent (0.5 by default) into MineSweepedPercent on apply, and resets that global
 * to 0 on unapply.
 */
using UnityEngine;

public class SweepedMineNode : TechTreeNode 
{
	public float SweepedPercent = 0.5f;
	
	public SweepedMineNode()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.MineSweepedPercent = SweepedPercent;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.MineSweepedPercent= 0;
	}
}
