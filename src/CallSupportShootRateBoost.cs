/*
 * Turns on the global shoot-rate boost and sets its duration from ShootRateDuration when applied;
 * unapplying turns the flag off and sets the duration to 0.
 */
using UnityEngine;

public class CallSupportShootRateBoost : TechTreeNode
{
	public int ShootRateDuration;

	public CallSupportShootRateBoost()
    {
	}
	
	public override void ApplyEffect()
	{
        GlobalsVariables.ShootRateBoost = true;
		GlobalsVariables.ShootRateDuration = ShootRateDuration;
	}
	
	public override void UnApplyEffect()
	{
        GlobalsVariables.ShootRateBoost= false;
		GlobalsVariables.ShootRateDuration = 0;
	}
}
