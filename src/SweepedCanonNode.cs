/*
 * Writes SweepedCount (1 by default) into CanonSweepedCount on apply, and resets that global to 0
 * on unapply.
 */
using UnityEngine;

public class SweepedCanonNode : TechTreeNode 
{
	public float SweepedCount = 1;
	
	public SweepedCanonNode()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.CanonSweepedCount = SweepedCount;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.CanonSweepedCount = 0;
	}
}
