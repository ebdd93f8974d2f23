/// <summary>
/// Kinds of collection item; titles, medals and skins can be equipped.
/// </summary>
public enum CollectionType
{
	Mercenary,
	Potion,
	GradeMedal,
	Boss,
	Skin,
	Skin_Premium,
	Title,
}
