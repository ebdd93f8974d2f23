/// <summary>
/// Kinds of skin; Soldier is the default value of zero.
/// </summary>
public enum SkinType
{
	Soldier,
	Helmet,
	Macro,
}
