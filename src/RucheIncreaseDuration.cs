/*
 * Sets HelicopterBombDuration to BombDurationFactor (2 by default) on apply, and restores the
 * neutral factor 1 on unapply.
 */
using UnityEngine;

public class RucheIncreaseDuration : TechTreeNode
{
	public float BombDurationFactor = 2;
	
	public RucheIncreaseDuration()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.HelicopterBombDuration = BombDurationFactor;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.HelicopterBombDuration = 1;
	}
}
