/*
 * Writes SweepedPercent (0.5 by default) into DalleTrapSweepedPercent on apply, and resets that
 * global to 0 on unapply.
 */
using UnityEngine;

public class SweepedDalleTrap : TechTreeNode 
{
	public float SweepedPercent = 0.5f;
	
	public SweepedDalleTrap()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.DalleTrapSweepedPercent = SweepedPercent;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.DalleTrapSweepedPercent= 0;
	}
}
