/*
 * Writes SweepedCount (1 by default) into RucheSweepedCount on apply, and resets that global to 0
 * on unapply.
 */
using UnityEngine;

public class SweepedRucheNode : TechTreeNode 
{
	public int SweepedCount = 1;
	
	public SweepedRucheNode()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.RucheSweepedCount = SweepedCount;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.RucheSweepedCount = 0;
	}
}
