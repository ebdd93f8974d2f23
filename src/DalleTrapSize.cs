/*
 * Sets DalleTrapSize to Size (2.0 by default) on apply, and back to the fixed value 1.5 on
 * unapply.
 */
using UnityEngine;

public class DalleTrapSize : TechTreeNode
{
	public float Size = 2.0f;

	public DalleTrapSize()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.DalleTrapSize = Size;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.DalleTrapSize = 1.5f;
	}
}
