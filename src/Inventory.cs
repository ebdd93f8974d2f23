/*
 * Tracks how many of each catalog item a player owns and how many are in use, keyed by the
 * ItemInfos from MacroItemInfos, and converts the counts to and from JSON. Each constructor sorts
 * the catalog and fills one count per item: zero, a fixed number, or values read from a
 * description.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class Inventory
{
    /// <summary>
    /// Static, so only the first ReadInventory in the process reports reserve counts to analytics.
    /// </summary>
    private static bool s_sendAnalytic = true;

    public Dictionary<ItemInfos, int> inventoryTotalCount;
    public Dictionary<ItemInfos, int> usedItem;

    public Inventory()
    {
        CreateDefaultInventory();
    }

    public Inventory(int itemCount)
    {
        CreateFullInventory(itemCount);
    }

    public Inventory(JSONNode description)
    {
        ReadInventory(description);
    }

    /// <summary>
    /// Throws on every call; ToNode gives the JSON form.
    /// </summary>
    public override string ToString()
    {
        throw new Exception("stop tostring inventory");
    }

    public JSONNode ToNode()
    {
        List<ItemInfos> items = new List<ItemInfos>(MacroItemInfos.Instance.Items);
        items.Sort();
        JSONArray jsonItemsArray = new JSONArray();
        jsonItemsArray.Name = "items";
        jsonItemsArray.AddBracket = true;
        jsonItemsArray.UniqueItem = true;

        foreach (ItemInfos ii in items)
        {
            JSONClass jIdInventory = new JSONClass();
            // inventoryTotalCount must hold every catalog item, or the indexer throws.
            jIdInventory.Add("count", new JSONData(inventoryTotalCount[ii]));

            JSONClass jItem = new JSONClass();
            jItem.RemoveBracket = true;
            jItem.Add("id" + ii.Index, jIdInventory);
            jsonItemsArray.Add("id" + ii.Index, jItem);
        }

        return jsonItemsArray;
    }

    public void CreateDefaultInventory()
    {
        List<ItemInfos> items = new List<ItemInfos>(MacroItemInfos.Instance.Items);
        items.Sort();
        usedItem = new Dictionary<ItemInfos, int>();
        inventoryTotalCount = new Dictionary<ItemInfos, int>();

        foreach (ItemInfos ii in items)
        {
            inventoryTotalCount.Add(ii, 0);
        }
    }

    public void CreateFullInventory(int itemCount)
    {
        List<ItemInfos> items = new List<ItemInfos>(MacroItemInfos.Instance.Items);
        items.Sort();
        usedItem = new Dictionary<ItemInfos, int>();
        inventoryTotalCount = new Dictionary<ItemInfos, int>();

        foreach (ItemInfos ii in items)
        {
            inventoryTotalCount.Add(ii, itemCount);
        }
    }

    public void ReadInventory(JSONNode description)
    {
        List<ItemInfos> items = new List<ItemInfos>(MacroItemInfos.Instance.Items);
        items.Sort();

        int i = 0;
        usedItem = new Dictionary<ItemInfos, int>();
        inventoryTotalCount = new Dictionary<ItemInfos, int>();

        foreach (ItemInfos ii in items)
        {
            // Reads the key id plus the item's position in the sorted list, unlike ToNode, which
            // writes id plus ii.Index.
            int cnt = description["id" + i]["count"].AsInt;
            if (s_sendAnalytic) Analytics.Instance.ItemsInReserve(ii.TextureName, cnt);

            inventoryTotalCount.Add(ii, cnt);

            usedItem.Add(ii, 0);

            i++;
        }

        s_sendAnalytic = false;
    }

    public int GetItemTotalCount(ItemInfos itemInfos)
    {
        return inventoryTotalCount[itemInfos];
    }
    
    /// <summary>
    /// Returns owned minus used, or 0 for an unknown item. An item with no used entry counts as
    /// none used, and the result goes negative when more are used than owned.
    /// </summary>
    public int GetRemainingItem(ItemInfos key)
    {
        if (!inventoryTotalCount.ContainsKey(key))
        {
            return 0;
        }
        
        int used = 0;
        if (usedItem.ContainsKey(key))
        {
            used = usedItem[key];
        }
        
        int toreturn = inventoryTotalCount[key] - used;
        if (toreturn < 0)
        {
            return toreturn;
        }
        return toreturn;
    }

    public void AddItem(ItemInfos info)
    {
        // Throws KeyNotFoundException for an item not already in the dictionary.
        inventoryTotalCount[info] ++;
    }

    /// <summary>
    /// Linear search of the catalog by Index; returns null when no item matches.
    /// </summary>
    public ItemInfos GetItemInfos(int index)
    {
        foreach (ItemInfos ii in MacroItemInfos.Instance.Items)
        {
            if (ii.Index == index)
            {
                return ii;
            }
        }

        return null;
    }
}
