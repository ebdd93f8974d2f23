/// <summary>
/// State of a success, from Locked, the zero default, to Completed.
/// </summary>
public enum SuccesState
{
	Locked,
	Unlocked,
	Completed,
}
