/*
 * Writes SweepedCount (1 by default) into TankSweepedCount on apply, and resets it to 0 on
 * unapply.
 */
using UnityEngine;

public class SweepedTankNode : TechTreeNode 
{
	public float SweepedCount = 1;
	
	public SweepedTankNode()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.TankSweepedCount = SweepedCount;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.TankSweepedCount = 0;
	}
} 
