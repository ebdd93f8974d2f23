using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts what the player does for the daily quests, once the tech tree has enabled them
/// </summary>
public class DailyQuestSingleton
{
	private static DailyQuestSingleton s_instance;

	private Dictionary<string, int> m_progress = new Dictionary<string, int>();
	private Dictionary<string, int> m_specificInfos = new Dictionary<string, int>();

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
		int progress;
		m_progress.TryGetValue(questId, out progress);
		m_progress[questId] = progress + count;
		if (GameTools.Player != null && GameTools.Player.DailyQuestManager != null)
			GameTools.Player.DailyQuestManager.Advance(questId, count);
	}

	public void SetSpecificInfo(string questId, int info)
	{
		m_specificInfos[questId] = info;
	}

	public void ResetQuest(string questId)
	{
		m_progress.Remove(questId);
	}
}
