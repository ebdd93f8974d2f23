/*
 * Sets DalleTrapActivationDelay to ActivationDelay (0.25 by default) on apply; unapplying restores
 * the fixed value 0.75 rather than a saved previous value.
 */
using UnityEngine;

public class DalleTrapActivationSpeed : TechTreeNode
{
	public float ActivationDelay = 0.25f;

	public DalleTrapActivationSpeed()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.DalleTrapActivationDelay = ActivationDelay;
	}

	public override void UnApplyEffect()
	{
		GlobalsVariables.DalleTrapActivationDelay = 0.75f;
	}
}
