/// <summary>
/// Serializable thresholds for S, A, B and C grades in combo, medal, soldier, time and total
/// scores, plus limit points for time and soldiers.
/// </summary>
[System.Serializable]
public class ScoringSteps
{
	public int ComboStepS;
	public int ComboStepA;
	public int ComboStepB;
	public int ComboStepC;

	public int MedalStepS;
	public int MedalStepA;
	public int MedalStepB;
	public int MedalStepC;

	public int SoldierStepS;
	public int SoldierStepA;
	public int SoldierStepB;
	public int SoldierStepC;

	public int TimeStepS;
	public int TimeStepA;
	public int TimeStepB;
	public int TimeStepC;

	public int TotalStepS;
	public int TotalStepA;
	public int TotalStepB;
	public int TotalStepC;

	public int TimeLimitPoint;
	public int SoldierLimitPoint;
}
