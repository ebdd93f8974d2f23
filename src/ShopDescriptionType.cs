/// <summary>
/// Kind of a shop article's content line; None is its default.
/// </summary>
public enum ShopDescriptionType
{
	None,
	HardCurrency,
	SoftCurrency,
	Card,
	MacroItem,
	Special,
	Unique,
	Random_Pack,
	Color,
	Key,
	XP,
}
