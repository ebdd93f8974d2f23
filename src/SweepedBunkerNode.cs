/*
 * Writes SweepedCount (1 by default) into BunkerSweepedCount on apply, and resets that global to 0
 * on unapply.
 */
using UnityEngine;

public class SweepedBunkerNode : TechTreeNode
{
	public float SweepedCount = 1;

	public SweepedBunkerNode()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.BunkerSweepedCount = SweepedCount;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.BunkerSweepedCount = 0;
	}
}
