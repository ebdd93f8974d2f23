/*
 * Writes DetectionPercent (0.25 by default) into RucheDetectionPercent on apply, and resets that
 * global to 0 on unapply.
 */
using UnityEngine;

public class RucheIncreaseArea : TechTreeNode
{
	public float DetectionPercent = 0.25f;
	
	public RucheIncreaseArea()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.RucheDetectionPercent = DetectionPercent;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.RucheDetectionPercent = 0;
	}
}
