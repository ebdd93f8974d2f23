/*
 * Writes SweepedPercent (0.5 by default) into TeslaSweepedPercent on apply, and resets that global
 * to 0 on unapply.
 */
using UnityEngine;

public class SweepedTesla : TechTreeNode 
{
	public float SweepedPercent = 0.5f;
	
	public SweepedTesla()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.TeslaSweepedPercent = SweepedPercent;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.TeslaSweepedPercent= 0;
	}
}
