/*
 * Describes one collectible item and its cards (Parts), and maps string codes from data to its
 * category and type enums. Availability depends only on the Unlocked and JustUnlocked flags of its
 * parts.
 */
using System.Collections.Generic;

public class CollectionItem
{
    public List<CollectionPart> Parts;
    public string Name;
    public string ID;
    public int index;
    public string Title;
    public string Description;
    public CollectionCategory Category;
    public CollectionType CollecType;
    public string IlluName;

    public bool IsAvailable()
    {
        return IsAvailable(true);
    }
    /// <summary>
    /// Returns false as soon as any part is locked. With fullUnlock, it also returns false if any
    /// part is still just unlocked. An item with no parts counts as available.
    /// </summary>
    public bool IsAvailable(bool fullUnlock)
    {
        foreach (CollectionPart part in Parts)
        {
            if (!part.Unlocked)
            {
                return false;
            }
            if(fullUnlock && part.JustUnlocked)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Each code is tested separately; an unrecognised string leaves Category unchanged.
    /// </summary>
    public void SetCategoryFromString(string str)
    {
        if(str == "A")
        {
            Category = CollectionCategory.Attack;
        }
        if (str == "BOSS")
        {
            Category = CollectionCategory.Boss;
        }
        if (str == "GDC")
        {
            Category = CollectionCategory.GDC;
        }
        if (str == "F")
        {
            Category = CollectionCategory.Fame;
        }
        if (str == "SKIN")
        {
            Category = CollectionCategory.Skin;
        }
    }

    /// <summary>
    /// Any unmatched code, including null, falls through to Title. Five different codes map to
    /// Boss.
    /// </summary>
    public void SetTypeFromString(string str)
    {
        if(str == "MER")
        {
            CollecType = CollectionType.Mercenary;
        }
        else if (str == "POT")
        {
            CollecType = CollectionType.Potion;
        }
        else if (str == "MED")
        {
            CollecType = CollectionType.GradeMedal;
        }
        else if (str == "DEP" || str == "MEDIUM" || str == "LONG" || str == "DECO_F" || str == "DECO_B")
        {
            CollecType = CollectionType.Boss;
        }
        else if (str == "SKIN")
        {
            CollecType = CollectionType.Skin;
        }
        else if (str == "SKINP")
        {
            CollecType = CollectionType.Skin_Premium;
        }
        else
        {
            CollecType = CollectionType.Title;
        }
    }
}
