/// <summary>
/// The groups a collection item can be sorted into.
/// </summary>
public enum CollectionCategory
{
	Attack,
	Fame,
	GDC,
	Skin,
	Boss,
}
