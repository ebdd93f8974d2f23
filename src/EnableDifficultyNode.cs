/*
 * Sets EnableDifficultyChange to true when the node is applied and to false when it is unapplied,
 * and touches no other state.
 */
using UnityEngine;

public class EnableDifficultyNode : TechTreeNode 
{
	public EnableDifficultyNode()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.EnableDifficultyChange = true;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.EnableDifficultyChange = false;
	}
}
