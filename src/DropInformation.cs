// A collection card that the server dropped for this attack: on the defence item of a map tile (TileIndex), or, from
// a beaten boss, on no tile (-1).
public class DropInformation
{
	public string ItemId;
	public int CardID;
	public int Rarity;
	public int TileIndex;
}
