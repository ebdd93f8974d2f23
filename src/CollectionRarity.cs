/// <summary>
/// Card rarity; the table's letters map to it, and any letter other than G or P gives Silver.
/// </summary>
public enum CollectionRarity
{
	Silver,
	Gold,
	Platinium,
}
