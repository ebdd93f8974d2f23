/// <summary>
/// Category a shop grid page takes its articles from; None is the zero default.
/// </summary>
public enum ShopCategory
{
	None,
	Defence,
	Tresor,
	Promotion,
	Skin,
	Repaint,
	Booster,
}
