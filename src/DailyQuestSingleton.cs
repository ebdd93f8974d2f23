using UnityEngine;

/// <summary>
/// Passes what the player does to his daily quest, once the tech tree has enabled the daily quests
/// </summary>
public class DailyQuestSingleton
{
	private static DailyQuestSingleton s_instance;

	public static DailyQuestSingleton Instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new DailyQuestSingleton();
			return s_instance;
		}
	}

	public void PushDailyQuest(string questId, int count = 1)
	{
		if (!GlobalsVariables.DailyQuestEnable)
			return;
		if (GameTools.Player != null && GameTools.Player.DailyQuestManager != null)
			GameTools.Player.DailyQuestManager.Advance(questId, count);
	}

	// The quest's action was done with a particular one (a mercenary's index): it counts once
	public void SetSpecificInfo(string questId, int info)
	{
		PushDailyQuest(questId, 1);
	}

	// A quest done in a row starts again from zero
	public void ResetQuest(string questId)
	{
		DailyQuestManager quest = GameTools.Player != null ? GameTools.Player.DailyQuestManager : null;
		if (quest != null && quest.QuestID == questId && quest.State == 0)
			quest.VariableCount = 0;
	}
}
