/*
 * Holds the player's collection state: which cards (parts) of each item are unlocked, which were
 * unlocked but not yet collected, and which upgrades each item has. Card keys are strings made of
 * the item ID, an underscore and the card ID. Initialise parses JSON into the per-instance
 * unlocked dictionary and the static pending and upgrade stores. BuildCollection and AddItem fill
 * the static item list that most queries walk. Update shows a "new" pastille while cards are
 * pending. Static fields are shared by every instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using SimpleJSON;

public class CollectionManager
{
    /// <summary>
    /// Set by both JustUnlockedPart overloads. Update clears it only after it instantiates a new
    /// pastille under the root.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public static bool NeedPastille = false;
    /// <summary>
    /// Parts unlocked through UnlockSpecificCard, appended via NeedAddCardToPart; nothing here
    /// removes entries.
    /// </summary>
    public List<CollectionPart> NeedCardPart;

    /// <summary>
    /// Pending card keys, meaning unlocked but not yet collected. Created on demand by
    /// BuildCollection, JustUnlockedPart or CollectPart.
    /// </summary>
    private static List<string> s_justUnlockedPart;
    /// <summary>
    /// Null until BuildCollection runs. Every query that loops over it, except HasItem, needs it to
    /// exist.
    /// </summary>
    private static List<CollectionItem> s_collectionItems;
    /// <summary>
    /// Maps item ID to a list of upgrade indices without duplicates; GetUpgradeIndex turns one list
    /// into a bit mask.
    /// </summary>
    private static Dictionary<string, List<int>> s_upgrades;
    private LoadingState m_state = LoadingState.IDLE;

    private Dictionary<string, bool> m_collectedParts;
    private GameObject m_collectionPastille;
    private bool m_needSave = false;
    /// <summary>
    /// Adds one for each SetPartState call with unlocked true. A part set twice counts twice, and
    /// setting a part to false never lowers the count.
    /// </summary>
    private int m_unlockedCount = 0;
    enum LoadingState
    {
        IDLE,
        UNLOADING,
        LOADING,
    }

    /// <summary>
    /// Replaces the card states and clears upgrades before loading. Pending keys and
    /// m_unlockedCount are not reset.
    /// </summary>
    public void Initialise(string data)
    {
        m_collectedParts = new Dictionary<string, bool>();
        s_upgrades = null;
        ReadRawData(data);
    }

    private void ReadRawData(string data)
    {
        if(ReadRawDataNew(data))
        {
            return;
        }
    }

    /// <summary>
    /// Expects an object keyed by item ID. Each value holds "unlocked" and "not_collected" arrays
    /// of objects with an "id", plus an optional "upgrade" array of integers. For null, empty or
    /// the literal "null" it returns true with nothing loaded. It returns false when parsing yields
    /// no node.
    /// </summary>
    private bool ReadRawDataNew(string data)
    {
        if(string.IsNullOrEmpty(data) || data == "null")
        {
            return true;
        }
        SimpleJSON.JSONNode node = JSON.Parse(data);
        if (node == null)
        {
            return false;
        }
        foreach (KeyValuePair<string, JSONNode> itemEntry in node.ChildrenDict)
        {
            String itemId = itemEntry.Key;
            SimpleJSON.JSONNode item = itemEntry.Value;

            //unlocked cards
            foreach (JSONNode card in item["unlocked"].AsArray)
            {
                String cId = (String)card["id"];
                // Keys join item and card IDs; for example, item "12" card 3 gives "12_3".
                // needSave false skips saving for each card during the load.
                SetPartState(itemId + "_" + cId, true, false);
            }

            //unlocked cards for next time
            JSONArray notCollectedCards = item["not_collected"].AsArray;
            if (notCollectedCards != null)
            {
                foreach (JSONNode card in notCollectedCards)
                {
                    String cId = (String)card["id"];
                    // Not-collected cards become pending as Silver without touching success
                    // counters. This still sets NeedPastille and reports each new key to
                    // Analytics.
                    JustUnlockedPart(itemId + "_" + cId, CollectionRarity.Silver, false);
                }
            }
            else
            {
                // A missing "not_collected" array only logs an error; the item's "upgrade" array
                // is still read.
                Logger.LogError("wrong format collection");
            }

            JSONArray upgrade = item["upgrade"].AsArray;
            if (upgrade != null)
            {
                foreach (JSONNode up in upgrade)
                {
                    int upIndex = up.AsInt;
                    AddUpgrade(itemId, upIndex);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Counts parts of the item whose ID is "13" that are unlocked or pending; returns 0 if no such
    /// item exists.
    /// </summary>
    public int GetGatlingCardCount()
    {
        foreach (CollectionItem item in s_collectionItems)
        {
            if (item.ID == "13")
            {
                int count = 0;
                foreach (CollectionPart part in item.Parts)
                {
                    if (part.JustUnlocked || part.Unlocked)
                    {
                        count++;
                    }
                }
                return count;
            }
        }
        return 0;
    }

    public void Update()
    {
        // Does nothing during the first second after a level loads.
        if (Time.timeSinceLevelLoad < 1)
        {
            return;
        }
        if (NeedPastille || (s_justUnlockedPart != null && s_justUnlockedPart.Count > 0))
        {
            // Reuses a pastille already in the scene, found by name, before creating one.
            if (m_collectionPastille == null)
            {
                m_collectionPastille = GameObject.Find("newCollectionPastille");
            }
            if (m_collectionPastille == null)
            {
                GameObject root = GameObject.Find("CollecPastilleRoot");
                // Without the root object nothing is created and NeedPastille stays set, so the
                // search repeats on the next call.
                if (root != null)
                {
					m_collectionPastille = GameObject.Instantiate(Resources.Load("Feedbacks/newItemPastille")) as GameObject;
					m_collectionPastille.name = "newCollectionPastille";
					m_collectionPastille.transform.parent = root.transform;
                    
                    m_collectionPastille.transform.localPosition = Vector3.zero;
                    m_collectionPastille.transform.localScale = Vector3.one;
                    m_collectionPastille.transform.localRotation = Quaternion.Euler(Vector3.zero);

                    m_collectionPastille.GetComponent<NewPastilleBehavior>().SetIconRotation(Quaternion.Euler(Vector3.zero));
                    m_collectionPastille.GetComponent<NewPastilleBehavior>().setNewIcon();

                    // Fades each child sprite in from fully transparent over 0.25 seconds.
                    UISprite[] childSprites = m_collectionPastille.GetComponentsInChildren<UISprite>();
                    foreach (UISprite child in childSprites)
                    {
                        child.alpha = 0;
                        TweenAlpha.Begin(child.gameObject, 0.25f, 1);
                    }
                    NeedPastille = false;
                }
            }
        }
        if (m_collectionPastille != null)
        {            
            // Once no pending cards remain, the pastille is kept but hidden.
            m_collectionPastille.SetActive(s_justUnlockedPart.Count > 0);           
        }

        if (m_needSave)
        {
            m_needSave = false;
            Save();
        }
    }

    public void NeedAddCardToPart(CollectionPart part)
    {
        if (NeedCardPart == null)
        {
            NeedCardPart = new List<CollectionPart>();
        }
        NeedCardPart.Add(part);
    }

    /// <summary>
    /// Overwrites an existing key or adds a new one, and saves immediately unless needSave is
    /// false.
    /// </summary>
    public void SetPartState(string partID, bool unlocked, bool needSave = true)
    {
        bool state = false;
        if (m_collectedParts.TryGetValue(partID, out state))
        {
            m_collectedParts[partID] = unlocked;
        }
        else
        {
            m_collectedParts.Add(partID, unlocked);
        }
        if (unlocked)
        {
            m_unlockedCount++;
        }
        if (needSave)
        {
            Save();
        }
    }

    /// <summary>
    /// Must run before AddItem and the item queries. It keeps existing pending keys but discards
    /// items that were added earlier.
    /// </summary>
    public void BuildCollection()
    {
        if (s_justUnlockedPart == null)
        {
            s_justUnlockedPart = new List<string>();
        }
        s_collectionItems = new List<CollectionItem>();
    }

    public bool IsItemJustUnlocked(string itemID)
    {
        // Requires the pending list to exist already.
        return s_justUnlockedPart.Contains(itemID);
    }

    /// <summary>
    /// Returns a mask with bit (index − 1) set for each stored upgrade. For example, upgrades 1 and
    /// 3 give 1 + 4 = 5. Index 0 adds Math.Pow(2, −1) = 0.5, which casts to 0. An unknown item
    /// gives 0.
    /// </summary>
    public static int GetUpgradeIndex(int itemId)
    {
        if (s_upgrades == null || !s_upgrades.ContainsKey(itemId.ToString()))
        {
            return 0;
        }
        int coef = 0;
        foreach (int upgrade in s_upgrades[itemId.ToString()])
        {
            coef += (int)Math.Pow(2, upgrade-1);
        }
        return coef;
    }

    /// <summary>
    /// Keys by the integer's plain string form, so 5 is stored under "5", not "05".
    /// </summary>
    public static void SetUpgradeIndex(int itemId, int upgradeIndex)
    {
        if(s_upgrades == null)
        {
            s_upgrades = new Dictionary<string, List<int>>();
        }
        if(!s_upgrades.ContainsKey(itemId.ToString()))
        {
            s_upgrades.Add(itemId.ToString(), new List<int>());
        }
        if(!s_upgrades[itemId.ToString()].Contains(upgradeIndex))
        {
            s_upgrades[itemId.ToString()].Add(upgradeIndex);
        }
    }

    public void AddItem(CollectionItem item)
    {
        s_collectionItems.Add(item);
    }

    void Save()
    {
    }

    /// <summary>
    /// Returns the number of parts whose Unlocked flag is set.
    /// </summary>
    public int GetLockedCardCount(CollectionItem item)
    {
        int count = 0;
        foreach (CollectionPart part in item.Parts)
        {
            if (part.Unlocked)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Only parts that were locked get JustUnlocked; parts already unlocked keep their flag. The
    /// pending key list is not changed.
    /// </summary>
    public void UnlockFullItem(CollectionItem item)
    {
        foreach (CollectionPart part in item.Parts)
        {
            if(!part.Unlocked)
            {
                part.JustUnlocked = true;
            }
            part.Unlocked = true;
        }
    }

    /// <summary>
    /// Matches items by parsing their string ID, so "05" matches 5. partID is used as an index into
    /// Parts, so it must be in range. Only the first matching item is changed.
    /// </summary>
    public void UnlockSpecificCard(int itemID, int partID, bool createNewPart = true)
    {
        foreach(CollectionItem item in s_collectionItems)
        {
            int parsedItemId = -1;
            if(int.TryParse(item.ID, out parsedItemId) && itemID == parsedItemId)
            {
                // The key is queued as pending without success counters, while the part's own
                // JustUnlocked follows createNewPart.
                JustUnlockedPart(item.ID + "_" + partID.ToString(), CollectionRarity.Silver, false);
                SetPartState(item.ID + "_" + partID.ToString(), true, false);
                item.Parts[partID].Unlocked = true;
                item.Parts[partID].JustUnlocked = createNewPart;
                NeedAddCardToPart(item.Parts[partID]);
                return;
            }
        }
    }

    /// <summary>
    /// Success counters advance by rarity only when updateSucces is true, but NeedPastille is
    /// always set. A key that is already pending is neither added again nor reported to Analytics
    /// again.
    /// </summary>
    public static void JustUnlockedPart(string PartID, CollectionRarity rarity, bool updateSucces)
    {
        if (updateSucces)
        {
            if (rarity == CollectionRarity.Silver)
            {
                SuccesManager.Instance.AddVarData("AP018", 1);
            }
            if (rarity == CollectionRarity.Gold)
            {
                SuccesManager.Instance.AddVarData("AP019", 1);
            }
            if (rarity == CollectionRarity.Platinium)
            {
                SuccesManager.Instance.AddVarData("AP020", 1);
            }
        }
        NeedPastille = true;
        
        if (s_justUnlockedPart == null)
        {
            s_justUnlockedPart = new List<string>();
        }

        if (!s_justUnlockedPart.Contains(PartID))
        {                    
            s_justUnlockedPart.Add(PartID);
            Analytics.Instance.ReceiveCard(PartID);
        }
    }

    static void AddUpgrade(string id, int upgradeIndex)
    {
        if(s_upgrades == null)
        {
            s_upgrades = new Dictionary<string, List<int>>();
        }
        if (s_upgrades.ContainsKey(id))
        {
            if (!s_upgrades[id].Contains(upgradeIndex))
            {
                s_upgrades[id].Add(upgradeIndex);
            }
        }
        else
        {
            s_upgrades.Add(id, new List<int>() { upgradeIndex });
        }
    }

    /// <summary>
    /// Rarity-only variant: it always advances the matching counter and sets NeedPastille, but
    /// records no key.
    /// </summary>
    public static void JustUnlockedPart(CollectionRarity rarity)
    {
        if (rarity == CollectionRarity.Silver)
        {
            SuccesManager.Instance.AddVarData("AP018", 1);
        }
        if (rarity == CollectionRarity.Gold)
        {
            SuccesManager.Instance.AddVarData("AP019", 1);
        }
        if (rarity == CollectionRarity.Platinium)
        {
            SuccesManager.Instance.AddVarData("AP020", 1);
        }
        NeedPastille = true;
    }

    /// <summary>
    /// Reads the number before the first underscore of each pending key and maps it to a category:
    /// below 199 is Attack, 200–398 is Fame, and 500–698 plus 702 and 705 is GDC. Other values in
    /// 700–798 are Skin, and 800–898 is Boss. For example, "702_3" counts only for GDC. Keys whose
    /// prefix isn't an integer are skipped.
    /// </summary>
    public static bool HasJustUnlockedCard(CollectionCategory category)
    {
        foreach(string itemID in s_justUnlockedPart)
        {
            string card = itemID.Split('_')[0];
            int itemCategory = 0;
            if (int.TryParse(card, out itemCategory))
            {
                bool gatlingCard = (itemCategory >= 500 && itemCategory < 699) || itemCategory == 702 || itemCategory == 705;
                if(itemCategory < 199 && category == CollectionCategory.Attack)
                {
                    return true;
                }
                else if(itemCategory >= 200 && itemCategory < 399 && category == CollectionCategory.Fame)
                {
                    return true;
                }
                else if(gatlingCard && category == CollectionCategory.GDC)
                {
                    return true;
                }
                else if(itemCategory >= 700 && itemCategory < 799 && !gatlingCard && category == CollectionCategory.Skin)
                {
                    return true;
                }
                else if(itemCategory >= 800 && itemCategory < 899 && !gatlingCard && category == CollectionCategory.Boss)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Divides unlocked parts by all parts across the category's items; for example, 3 of 12 gives
    /// 0.25. With no parts in the category it computes 0f / 0f, which is NaN.
    /// </summary>
    public static float GetFillingRatio(CollectionCategory category)
    {
        int totalItems = 0;
        int totalFilled = 0;
        foreach(CollectionItem item in s_collectionItems)
        {
            if(item.Category != category)
            {
                continue;
            }
            totalItems += item.Parts.Count;
            foreach(CollectionPart part in item.Parts)
            {
                if(part.Unlocked)
                {
                    totalFilled++;
                }
            }
        }
        return (float)totalFilled / (float)totalItems;
    }

    /// <summary>
    /// Removes the pending key and clears the part's JustUnlocked flag if the part is found
    /// (GetPart logs otherwise). Then it notifies the server through NetworkWrapper.
    /// </summary>
    public void CollectPart(string itemId, int cardId)
    {
        if (s_justUnlockedPart == null)
        {
            s_justUnlockedPart = new List<string>();
        }
        s_justUnlockedPart.Remove(itemId + "_" + cardId);
        CollectionPart part = GetPart(itemId + "_" + cardId);
        if(part != null)
        {
            part.JustUnlocked = false;
        }
        NetworkWrapper.Instance.CollectCard(itemId, cardId);
    }

    /// <summary>
    /// Builds the per-item shape that ReadRawDataNew reads. "not_collected" lists only parts that
    /// are both unlocked and pending, and no "upgrade" array is written.
    /// </summary>
    private JSONNode GetCollection()
    {
        JSONArray collectionNode = new JSONArray();
        collectionNode.Name = "collection";
        collectionNode.AddBracket = true;
        collectionNode.UniqueItem = true;

        foreach (CollectionItem item in s_collectionItems)
        {
            JSONClass itemRoot = new JSONClass();
            JSONArray unlocked = new JSONArray();
            itemRoot.Add("unlocked", unlocked);
            JSONArray justUnlocked = new JSONArray();
            itemRoot.Add("not_collected", justUnlocked);

            JSONClass newItem = new JSONClass();
            newItem.RemoveBracket = true;
            newItem.Add(item.ID, itemRoot);
            collectionNode.Add(item.ID, newItem);

            foreach (CollectionPart part in item.Parts)
            {
                if (part.Unlocked)
                {
                    JSONClass card = new JSONClass();
                    card.Add("id", new JSONData(part.ID));
                    unlocked.Add(card);
                    if (s_justUnlockedPart.Contains(item.ID + "_" + part.ID))
                    {
                        JSONClass notcollected = new JSONClass();
                        notcollected.Add("id", new JSONData(part.ID));
                        justUnlocked.Add(notcollected);
                    }
                }
            }
        }
        return collectionNode;
    }

    /// <summary>
    /// Expects the "item_card" form. The card half is parsed and compared with part.ID rather than
    /// used as an index. Logs an error and returns null when nothing matches.
    /// </summary>
    public CollectionPart GetPart(string partID)
    {
        string[] ids = partID.Split('_');
        foreach(CollectionItem item in s_collectionItems)
        {
            if(item.ID == ids[0])
            {
                foreach(CollectionPart part in item.Parts)
                {
                    int parsedPartId = 0;
                    if(int.TryParse(ids[1], out parsedPartId) && part.ID == parsedPartId)
                    {
                        return part;
                    }
                }
            }
        }
        Logger.LogError("part is null ?");
        return null;
    }

    /// <summary>
    /// Unknown keys are inserted as false, so reading a state can grow the dictionary.
    /// </summary>
    public bool GetPartState(string partID)
    {
        bool state = false;
        if(m_collectedParts.TryGetValue(partID, out state))
        {
            return state;
        }
        else
        {
            m_collectedParts.Add(partID, false);
            return false;
        }
    }

    /// <summary>
    /// Returns the live dictionary, so any change the caller makes affects this manager.
    /// </summary>
    public Dictionary<string, bool> GetAllCollectionParts()
    {
        return m_collectedParts;
    }

    public List<CollectionPart> GetLockedPart(CollectionRarity rarity)
    {
        List<CollectionPart> parts = new List<CollectionPart>();
        foreach (CollectionItem item in s_collectionItems)
        {
            foreach(CollectionPart part in item.Parts)
            {
                if(part.Rarity == rarity && !part.Unlocked)
                {
                    parts.Add(part);
                }
            }
        }
        return parts;
    }

    public List<CollectionPart> GetLockedPart(string itemID)
    {
        List<CollectionPart> parts = new List<CollectionPart>();
        foreach (CollectionItem item in s_collectionItems)
        {
            if (item.ID == itemID)
            {
                foreach (CollectionPart part in item.Parts)
                {
                    if(!part.Unlocked)
                    {
                        parts.Add(part);
                    }                    
                }
            }
        }
        return parts;
    }

    public int GetCardCountForItem(string itemID)
    {
        foreach(CollectionItem item in s_collectionItems)
        {
            if(item.ID == itemID)
            {
                return item.Parts.Count;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the counter kept by SetPartState, not a recount of the dictionary.
    /// </summary>
    public int UnlockedPartCount()
    {
        return m_unlockedCount;
    }

    public bool IsReady()
    {
        return m_state == LoadingState.IDLE;
    }

    /// <summary>
    /// Formats the ID with at least two digits: 5 becomes "05", and 13 stays "13".
    /// </summary>
    public static bool HasItem(int id, bool fullUnlock = true)
    {
        return CollectionManager.HasItem(id.ToString("00"), fullUnlock);
    }

    /// <summary>
    /// With fullUnlock true, an item with all parts unlocked still does not count while any of its
    /// parts is pending.
    /// </summary>
    public static bool HasItem(string id, bool fullUnlock = true)
    {
        if (s_collectionItems == null)
        {
            return false;
        }
        foreach (CollectionItem item in s_collectionItems)
        {
            if (item.IsAvailable(fullUnlock) && item.ID == id)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Uses the full-unlock check, so mercenaries with pending parts are not counted.
    /// </summary>
    public static int MercenaryUnlockedCount()
    {
        int mercenaryCount = 0;
        foreach (CollectionItem item in s_collectionItems)
        {
            if (item.IsAvailable() && item.CollecType == CollectionType.Mercenary)
            {
                mercenaryCount++;
            }
        }
        return mercenaryCount;
    }

    /// <summary>
    /// Uses the same two-digit format as HasItem(int).
    /// </summary>
    public static CollectionItem GetCollectionItem(int item)
    {
        foreach (CollectionItem collectionItem in s_collectionItems)
        {
            if (collectionItem.ID == string.Format("{0:00}", item))
            {
                return collectionItem;
            }
        }
        return null;
    }

    /// <summary>
    /// Adds CollectionBoard.GetPartPrice for each part that the player's collection reports as not
    /// unlocked; returns 0 for unknown items. Needs GameTools.Player to be set, and GetPartState
    /// inserts any missing keys.
    /// </summary>
    public static int GetItemPrice(int itemID)
    {
        int total = 0;
        CollectionItem item = CollectionManager.GetCollectionItem(itemID);
        if (item != null)
        {
            for(int i = 0; i < item.Parts.Count; i++)
            {
                if (!GameTools.Player.Collection.GetPartState(item.ID + "_" + item.Parts[i].ID))
                {
                    total += CollectionBoard.GetPartPrice(item.Parts[i]);
                }
            }
        }
        return total;
    }
}
