using System;
using SimpleJSON;

// The player's daily quest as the server gives it: chosen_quest {"id","variable_count","state"}, daily_quest (its condition).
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
}
