using System;
using SimpleJSON;

// The player's daily quest as the server gives it: chosen_quest {"id","variable_count","state"}, daily_quest (its condition,
// {"count": how many times the quest's action must be done}).
public class DailyQuestManager
{
	public string QuestID;
	public int ColorID;
	public int VariableCount;
	public int State;
	public JSONNode Condition;
	public DateTime LastQuestSucces = DateTime.MinValue;

	public void Create(JSONNode quest, int colorID, JSONNode condition)
	{
		QuestID = quest["id"];
		VariableCount = quest["variable_count"].AsInt;
		State = quest["state"].AsInt;
		ColorID = colorID;
		Condition = condition;
	}

	public void SetLastQuestSucces(string date)
	{
		date = date == null ? null : date.Trim('"');
		DateTime parsed;
		if (!string.IsNullOrEmpty(date) && date != "null" && DateTime.TryParse(date, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsed))
			LastQuestSucces = parsed;
	}

	// The quest's action was done count more times: the quest advances, and succeeds when its count is reached.
	public void Advance(string questID, int count)
	{
		if (questID != QuestID || State != 0)
			return;
		VariableCount += count;
		int goal = Condition != null ? Condition["count"].AsInt : 0;
		if (goal > 0 && VariableCount >= goal)
		{
			VariableCount = goal;
			State = 1;
			LastQuestSucces = DateTime.Now;
		}
		NetworkWrapper.Instance.UpdateDailyQuest(QuestID, VariableCount, State, null);
	}
}
