/// <summary>
/// Holds the score parts and their total; nothing here computes them.
/// </summary>
public class ScoringMicroData
{
	public int SoldierPoints;
	public int ComboPoints;
	public int TimePoint;
	public float MedalPoints;
	public int TotalPoints;
}
