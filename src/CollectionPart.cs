/*
 * Plain data for one card: rarity, owning item, ID and unlock flags.
 */
using UnityEngine;

public class CollectionPart
{
    public CollectionRarity Rarity;
    public CollectionItem Parent;
    public int ID;
    public bool Unlocked;
    public bool JustUnlocked;
}
