/*
 * Writes SweepedCount (1 by default) into SniperSweepedCount on apply, and resets that global to 0
 * on unapply.
 */
using UnityEngine;

public class SweepedSniperNode : TechTreeNode 
{
	public int SweepedCount = 1;
	
	public SweepedSniperNode()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.SniperSweepedCount = SweepedCount;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.SniperSweepedCount = 0;
	}
}
