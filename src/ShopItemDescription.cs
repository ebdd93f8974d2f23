// One reference (content line) of a shop article.
public class ShopItemDescription
{
	public ShopDescriptionType ShopType = ShopDescriptionType.None;
	public int Quantity;
	public CollectionRarity CardRarity;
	public CommonLoader.SpecialItem item;
	public int ItemUpgrade;
	public string PurchaseName;
}
