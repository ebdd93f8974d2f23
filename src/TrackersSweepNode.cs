/*
 * Writes SweepedCount (1 by default) into TrackersSweepCount on apply, and resets that global to 0
 * on unapply.
 */
using UnityEngine;

public class TrackersSweepNode : TechTreeNode 
{
	public int SweepedCount = 1;
	
	public TrackersSweepNode()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.TrackersSweepCount = SweepedCount;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.TrackersSweepCount = 0;
	}
}
