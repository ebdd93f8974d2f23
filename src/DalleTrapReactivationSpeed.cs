/*
 * Sets DalleTrapReactivationDelay to ReactivationDelay (2.0 by default) on apply; unapplying
 * writes the fixed value -1 instead of a positive delay.
 */
using UnityEngine;

public class DalleTrapReactivationSpeed : TechTreeNode
{
	public float ReactivationDelay = 2.0f;

	public DalleTrapReactivationSpeed()
		{
		}

	public override void ApplyEffect()
	{
		GlobalsVariables.DalleTrapReactivationDelay = ReactivationDelay;
	}

	public override void UnApplyEffect()
	{
		GlobalsVariables.DalleTrapReactivationDelay = -1;
	}
}
