/*
 * Sets the global DailyQuestEnable flag to true when the node is applied and to false when it is
 * unapplied.
 */
using UnityEngine;

public class DailyQuestEnableNode : TechTreeNode 
{
	public DailyQuestEnableNode()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.DailyQuestEnable = true;
	}
	
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.DailyQuestEnable = false;
	}
}
