// The first three are the card rarities (MacroBooster casts a card's rarity to this type).
public enum MacroBoosterRewardType
{
	CardSilver,
	CardGold,
	CardPlatinium,
	Gold,
	HC,
	Key,
	SC,
	XP,
}
