/*
 * Sets TeslaSpeed to SpeedPercent (0.5 by default) on apply, and restores the neutral factor 1 on
 * unapply.
 */
using UnityEngine;

public class TeslaSpeed : TechTreeNode
{
	public float SpeedPercent = 0.5f;
		
	public TeslaSpeed()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.TeslaSpeed = SpeedPercent;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.TeslaSpeed = 1;
	}
}
