/*
 * Holds one shop article as plain serializable fields: its cost in weak, strong or real currency,
 * what it gives (purses, keys, XP, a colour, random or unique items, card rarities) and the dates
 * and pictures that show it.
 */
using System;
using System.Collections.Generic;

// A shop article (pack, booster, currency, colour...) as ShopInfo reads it from the shop server.
[Serializable]
public class Booster
{
	public string ID;
	public string Key;
	public string Description;
	public int ArticleID;
	public ShopCategory ShopCategory;
	public bool Visible;

	public int CostWeak;
	public int CostStrong;
	public string CostRealID;
	public bool IsRealCurency;

	public int SoftPurse;
	public int HardPurse;
	public int KeyQuantity;
	public int XPQuantity;
	/// <summary>
	/// Starts at -1, not 0, because 0 is itself a valid colour index for ColorTool.
	/// </summary>
	public int NewColor = -1;
	public int RandomCount;
	public bool isRandom;
	public bool isUnique;

	public int UBCount;
	public List<CommonLoader.SpecialItem> UBItem = new List<CommonLoader.SpecialItem>();
	public List<int> UBItem_upgrade = new List<int>();
	public List<CollectionRarity> CardsRarity = new List<CollectionRarity>();
	public List<string> PurchasedNames = new List<string>();

	/// <summary>
	/// This has no initializer, so it stays null until it is filled; PicturesURL and PictureUrlDico
	/// are the same.
	/// </summary>
	public Dictionary<int, BoosterMeta> metas;
	public Promotion Promo;
	public DateTime StartDate;
	public DateTime EndDate;
	public List<string> PicturesURL;
	public Dictionary<string, string> PictureUrlDico;
}
