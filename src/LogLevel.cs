/// <summary>
/// Two levels a logged message can have: normal or error.
/// </summary>
public enum LogLevel
{
	Normal,
	Error
}
