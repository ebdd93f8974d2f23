/*
 * Writes SweepedCount (1 by default) into RotoTankSweepedCount on apply, and resets that global to
 * 0 on unapply.
 */
using UnityEngine;
public class SweepedRotoTankNode : TechTreeNode	
{
	public int SweepedCount = 1;
	public SweepedRotoTankNode()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.RotoTankSweepedCount = SweepedCount;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.RotoTankSweepedCount = 0;
	}
}
