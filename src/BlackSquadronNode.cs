/*
 * Copies RandomProbability (10 by default) into BlackSquadPercent on apply, and sets that global
 * back to 0 on unapply.
 */
using UnityEngine;

public class BlackSquadronNode : TechTreeNode 
{
	public int RandomProbability = 10;
	
	public BlackSquadronNode()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.BlackSquadPercent = RandomProbability;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.BlackSquadPercent = 0;
	}
}
