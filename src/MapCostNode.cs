/*
 * Sets MapCostBonus to costBonus (5 by default) on apply, and to 0 on unapply.
 */
using UnityEngine;

public class MapCostNode : TechTreeNode 
{
	public int costBonus = 5;
	
	public MapCostNode()
	{
	}
	
	/// <summary>
	/// Runs only on the first unlock and pushes a fixed daily-quest key with the value 1.
	/// </summary>
	public override void UnlockFirstTime()
	{
		DailyQuestSingleton.Instance.PushDailyQuest("M1044", 1);
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.MapCostBonus = costBonus;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.MapCostBonus = 0;
	}
}
