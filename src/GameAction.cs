// One event of a fight, kept in the fight's GameHistory (Value: a count, Value2: a map tile index or an id).
public class GameAction
{
	public enum GameActionType
	{
		LoseSoldier,
		LoseSoldierFromItem,
		GainSoldier,
		DestroyItem,
		DestroyLandItem,
		CapturePointStart,
		CapturePointEnd,
		Capture,
		StartBossFight,
		PiecesCollected,
		MercenarySet,
		HasBoss,
		AttackerGameOver,
		AttackerVictory,
	}

	public GameActionType ActionType;
	public int Value;
	public int Value2;

	public GameAction(GameActionType type, int value = 0, int value2 = -1)
	{
		ActionType = type;
		Value = value;
		Value2 = value2;
	}
}
