/// <summary>
/// Category of a success; Attack is the zero default.
/// </summary>
public enum SuccesCat
{
	Attack,
	Defence,
	Progress,
}
