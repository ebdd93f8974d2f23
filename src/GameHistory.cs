/*
 * Records the actions of one fight in order, turns them into a compact text and back, and reads
 * from them how far the attack got and which defence items killed the most soldiers. Add appends
 * only until Stopped is set. SaveToText and CreateFromText are inverses for well-formed entries.
 * The capture-index queries build on each other through IndexOf, so each step is searched for only
 * after the previous one.
 */
using System.Collections.Generic;
using System.Text;
using SimpleJSON;

// The events of one fight; sent with the stored game ("history") so that the defender's debrief can replay its outline.
public class GameHistory
{
	public List<GameAction> Actions = new List<GameAction>();
	/// <summary>
	/// Once true, Add drops every further action; actions added to Actions directly, as
	/// CreateFromText does, are not affected.
	/// </summary>
	public bool Stopped;

	public void Add(GameAction action)
	{
		if (!Stopped)
			Actions.Add(action);
	}

	// "type value value2;" for each action.
	public string SaveToText()
	{
		StringBuilder text = new StringBuilder();
		foreach (GameAction action in Actions)
			text.Append((int)action.ActionType).Append(' ').Append(action.Value).Append(' ').Append(action.Value2).Append(';');
		return text.ToString();
	}

	public static GameHistory CreateFromText(string text)
	{
		GameHistory history = new GameHistory();
		if (string.IsNullOrEmpty(text))
			return history;
		foreach (string entry in text.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
		{
			string[] values = entry.Split(' ');
			int type, value, value2;
			// Entries that are not exactly three space-separated integers are skipped, so a
			// damaged entry loses only itself.
			if (values.Length == 3 && int.TryParse(values[0], out type) && int.TryParse(values[1], out value) && int.TryParse(values[2], out value2))
				history.Actions.Add(new GameAction((GameAction.GameActionType)type, value, value2));
		}
		return history;
	}

	/// <summary>
	/// Linear search starting at index 'from' inclusive; returns -1 when no action from there on
	/// has the type.
	/// </summary>
	int IndexOf(GameAction.GameActionType type, int from)
	{
		for (int i = from; i < Actions.Count; ++i)
		{
			if (Actions[i].ActionType == type)
				return i;
		}
		return -1;
	}

	public int GetFirstCaptureIndex()
	{
		return IndexOf(GameAction.GameActionType.CapturePointStart, 0);
	}

	public int GetFirstCaptureEndIndex()
	{
		int first = GetFirstCaptureIndex();
		// The search starts at the start's own index, which holds a CapturePointStart and so
		// cannot match an end.
		return first == -1 ? -1 : IndexOf(GameAction.GameActionType.CapturePointEnd, first);
	}

	public int GetSecondCaptureIndex()
	{
		int end = GetFirstCaptureEndIndex();
		// Searching from the first capture's end means only a start after that end counts as the
		// second capture.
		return end == -1 ? -1 : IndexOf(GameAction.GameActionType.CapturePointStart, end);
	}

	// Share of the attack done: a quarter at start, one more for each capture step reached.
	public float GetProgression()
	{
		int steps = 0;
		if (GetFirstCaptureIndex() != -1) steps++;
		if (GetFirstCaptureEndIndex() != -1) steps++;
		if (IndexOf(GameAction.GameActionType.StartBossFight, 0) != -1 || GetSecondCaptureIndex() != -1) steps++;
		// Steps run from 0 to 3, giving 0.25, 0.5, 0.75 or 1; a first capture begun and ended with
		// no boss fight gives 0.25 * 3 = 0.75. The third step is checked on its own, so a boss
		// fight alone already adds a step.
		return 0.25f * (1 + steps);
	}

	// Soldiers killed by each kind of defence item (CommonLoader.SpecialItem as int).
	Dictionary<int, int> KillsByItem()
	{
		Dictionary<int, int> kills = new Dictionary<int, int>();
		foreach (GameAction action in Actions)
		{
			if (action.ActionType != GameAction.GameActionType.LoseSoldierFromItem || action.Value2 < 0)
				continue;
			// Value2 indexes CommonLoader.ItemInfos; out-of-range or null entries are skipped
			// rather than counted.
			if (CommonLoader.ItemInfos == null || action.Value2 >= CommonLoader.ItemInfos.Count || CommonLoader.ItemInfos[action.Value2] == null)
				continue;
			int item = (int)CommonLoader.ItemInfos[action.Value2].MicroItem;
			int count;
			kills.TryGetValue(item, out count);
			// Value is the number of soldiers lost in that action; TryGetValue leaves count at 0
			// for an item not seen yet.
			kills[item] = count + action.Value;
		}
		return kills;
	}

	public JSONNode GetDangerousUnits()
	{
		JSONClass units = new JSONClass();
		foreach (KeyValuePair<int, int> kill in KillsByItem())
			units.Add(kill.Key.ToString(), new JSONData(kill.Value));
		return units;
	}

	public int GetDeadliestUnitID()
	{
		// Starting at zero kills means an empty tally, or one where every count is zero, returns
		// -1; on a tie the first key enumerated with the highest count is kept.
		int best = -1, bestKills = 0;
		foreach (KeyValuePair<int, int> kill in KillsByItem())
		{
			if (kill.Value > bestKills)
			{
				best = kill.Key;
				bestKills = kill.Value;
			}
		}
		return best;
	}
}
