using System.Collections.Generic;

// Records the events of the current fight (GameHistory) for the scoring and the defender's debrief.
public class GameHistoriesManager
{
	static GameHistoriesManager s_instance;

	public List<GameHistory> GameHistories = new List<GameHistory>();

	// Set while a defence item kills soldiers: those deaths are recorded as the item's.
	public bool DisableLoseSoldier;

	public static GameHistoriesManager Instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new GameHistoriesManager();
			return s_instance;
		}
	}

	public GameHistory GetCurentHistory()
	{
		return GameHistories.Count > 0 ? GameHistories[GameHistories.Count - 1] : null;
	}

	// A fight's history replaces the last fight's: the scoring reads it as the first.
	public void CreateNewHistory()
	{
		GameHistories.Clear();
		GameHistories.Add(new GameHistory());
		DisableLoseSoldier = false;
	}

	public void CleanHistory()
	{
		GameHistories.Clear();
	}

	public void StopHistory()
	{
		if (GetCurentHistory() != null)
			GetCurentHistory().Stopped = true;
	}

	void Add(GameAction.GameActionType type, int value = 0, int value2 = -1)
	{
		if (GetCurentHistory() != null)
			GetCurentHistory().Add(new GameAction(type, value, value2));
	}

	public void AddLoseSoldierAction(int count)
	{
		if (!DisableLoseSoldier)
			Add(GameAction.GameActionType.LoseSoldier, count);
	}

	public void AddLoseSoldierFromItemAction(int count, int tileIndex)
	{
		Add(GameAction.GameActionType.LoseSoldierFromItem, count, tileIndex);
	}

	public void AddLoseSoldierFromItemAction(int count, MacroItemInformation item)
	{
		AddLoseSoldierFromItemAction(count, item != null ? item.MacroTileIndex : -1);
	}

	public void AddGainSoldierAction(int count)
	{
		Add(GameAction.GameActionType.GainSoldier, count);
	}

	public void AddDestroyItem(int count, int tileIndex)
	{
		Add(GameAction.GameActionType.DestroyItem, count, tileIndex);
	}

	public void AddCapturePointStart(int pointIndex)
	{
		Add(GameAction.GameActionType.CapturePointStart, 1, pointIndex);
	}

	public void AddCapturePointEnd(int pointIndex)
	{
		Add(GameAction.GameActionType.CapturePointEnd, 1, pointIndex);
	}

	// The defender's base took the capture point back: the attack is lost there.
	public void AddGameOverCapture()
	{
		Add(GameAction.GameActionType.Capture);
	}

	public bool ContainsCapturePointGameOver()
	{
		GameHistory history = GetCurentHistory();
		return history != null && history.Actions.Exists(a => a.ActionType == GameAction.GameActionType.Capture);
	}

	public void StartBossFight()
	{
		Add(GameAction.GameActionType.StartBossFight);
	}

	public void AddMercenarySet(int mercenary)
	{
		Add(GameAction.GameActionType.MercenarySet, mercenary);
	}

	public void AddHasBoss()
	{
		Add(GameAction.GameActionType.HasBoss);
	}

	public void AddAttackerGameOver()
	{
		Add(GameAction.GameActionType.AttackerGameOver);
	}

	public void AddAttackerVictory()
	{
		Add(GameAction.GameActionType.AttackerVictory);
	}
}
