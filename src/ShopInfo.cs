/*
 * Builds the game's shop catalogue from server JSON and keeps it for the whole session as a single
 * persistent object. Awake starts an image cache and a coroutine that waits for the billing
 * manager and the player's credentials, then asks for an API key; once a key arrives, the category
 * list and the card list are fetched, or replayed from static caches. Categories load one at a
 * time through the shared queue m_categorieToLoad, and CreateNewBooster reads the queue head to
 * tag each booster, so a head is removed only after its items are parsed. When the queue empties,
 * OnAllCategoryLoaded asks for prices of token and retry articles, and ArticleHandler stores them
 * and sets IsReady. Static caches of earlier answers let a later instance rebuild the shop without
 * repeating those requests.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using SimpleJSON;

public class ShopInfo : MonoBehaviour
{
	private const string ImagesVersionUrl = "http://static.example/tactile_wars/Shops/TactileWars_Shop_Images_Version.csv";
	private const string ImagesBaseUrl = "http://static.example/tactile_wars/Shops/Items";
	private const string ShopPacksContentUrl = "http://static.example/tactile_wars/Shops/TactileWars_Shop_Packs_Content.csv";
	/// <summary>
	/// Seconds of real time CreateShopApiKey waits for UniBillManager before marking it ready
	/// itself.
	/// </summary>
	private const float	LookForUnibillTimer = 10f;

	/// <summary>
	/// Values are shop article IDs; OnAllCategoryLoaded requests their prices and ArticleHandler
	/// writes them into m_tokenItems.
	/// </summary>
	public enum ShopTokenItem
	{
		Reroll = 7530,
		RentAMerc = 7865,
		AreaDifficulty1 = 7862,
		AreaDifficulty2 = 7863,
		BossRetry = 8102,
		BossActivation = 8103,
	}

	/// <summary>
	/// Set by the first instance's Awake; OnDestroy clears it only when that same instance is
	/// destroyed.
	/// </summary>
	public static ShopInfo Instance;
    [SerializeField]
	public List<Booster>	Boosters;
	[NonSerialized]
	public List<Booster> BoostersCSV;
	/// <summary>
	/// Article IDs whose prices ArticleHandler stores in m_retryPrices; the index-based getters
	/// read them in this order.
	/// </summary>
	public List<int> RetryList = new List<int>(){7697,6903,7412,7413,7414};
	[NonSerialized]
	public String[][] Cells;
	[NonSerialized]
	public bool CSVReadingFinished;
	
	ImageCache m_imageCache;
	[NonSerialized]
	[HideInInspector]
	public bool IsReady;

	/// <summary>
	/// Number of RetryShop attempts so far; ApiKeyHandler stops scheduling new ones once it reaches
	/// 10.
	/// </summary>
	int	m_retryCount;
	/// <summary>
	/// Null until ArticleHandler runs; holds the prices of every returned article that is not a
	/// ShopTokenItem.
	/// </summary>
	Dictionary<int, int> m_retryPrices;

	/// <summary>
	/// Card key to article ID, filled together with DictionaryCardPrice (card key to price) by
	/// CardListHandler.
	/// </summary>
	public Dictionary<string, int> DictionaryCards = new Dictionary<string, int>(100);
	public Dictionary<string, int> DictionaryCardPrice = new Dictionary<string, int>();

	/// <summary>
	/// Static, so they outlive this instance; when set, ApiKeyHandler feeds them to the handlers
	/// instead of sending a new request.
	/// </summary>
	static JSONNode m_jsonListHandler;
	static JSONNode m_cardListHandler;
	/// <summary>
	/// Server category ID to ShopCategory; null until CatListHandler succeeds, so GetCateagoryKey
	/// and GetCateagoryID need that to have run.
	/// </summary>
	Dictionary<int,ShopCategory>  ShopCategoryKey;
	/// <summary>
	/// FIFO queue of category IDs; index 0 is the category being requested, and CategoryLoaded,
	/// ReloadHandler and CreateNewBooster all read that head.
	/// </summary>
	List<int> m_categorieToLoad = new List<int>();
	/// <summary>
	/// Keys are added with price 0 in OnAllCategoryLoaded and filled by ArticleHandler; before that
	/// GetTokenPrice finds no key.
	/// </summary>
	Dictionary<ShopTokenItem, int> m_tokenItems = new Dictionary<ShopTokenItem, int>(5);

	void Awake()
	{
		// A second copy destroys itself at once and returns early, so only the first instance
		// survives scene loads and starts the loading chain.
		if (ShopInfo.Instance != null)
		{
			DestroyImmediate(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		CSVReadingFinished = false;
		Instance = this;
		// The cache runs its coroutines on this object through the passed StartCoroutine;
		// OnDestroy saves it.
		m_imageCache = new ImageCache(StartCoroutine, ImagesVersionUrl, ImagesBaseUrl);
		m_imageCache.Load();
		UniBillManager.Initialize();
		StartCoroutine(CreateShopApiKey());
	}

    #region IllustrationLoading

    #endregion

    #region ReadingCSVLine
    /// <summary>
    /// Waits in three stages before asking for the API key: up to LookForUnibillTimer seconds for
    /// the billing manager, with no limit for the player pseudo and hash, then polls every 0.1 s
    /// for billing readiness. If billing is ready after 3 s, the first loop ends at 3 s; if it
    /// never is, the check below forces it ready at 10 s, so the last loop exits at once.
    /// </summary>
    public IEnumerator CreateShopApiKey()
    {
        IsReady = false;
        float   timeStartWaitingUnibill = Time.realtimeSinceStartup;
        while (!UniBillManager.IsReady && Time.realtimeSinceStartup < timeStartWaitingUnibill + LookForUnibillTimer)
        {
          yield return new WaitForEndOfFrame();
        }

        // After the timeout the flag is forced true, so the shop goes on loading without the
        // billing manager.
        if (!UniBillManager.IsReady)
        {
          UniBillManager.IsReady = true;
        }

        // No timeout here: the coroutine waits as long as the player pseudo or hash is empty.
        while (string.IsNullOrEmpty(GameTools.GetPlayerPseudo()) || string.IsNullOrEmpty(GameTools.GetPlayerHash()))
        {
          yield return new WaitForEndOfFrame();
        }

        Boosters = new List<Booster>();
        //	here we wait for unibill
        while (!UniBillManager.IsReady)
        {
            yield return new WaitForSeconds(0.1f);
        }

        NetworkWrapper.Instance.GetShopApiKey(ApiKeyHandler);
    }

    /// <summary>
    /// On an error, cancels the request's own retry and schedules RetryShop while fewer than 10
    /// retries have run, so at most 10 further attempts one second apart. An empty key triggers an
    /// immediate new request that does not count toward that limit. With a key, the category and
    /// card lists come from the static caches or the network; the replay passes a fresh
    /// ConnectionState.
    /// </summary>
    void ApiKeyHandler(HttpServiceJSONCall.ConnectionState state, JSONNode node)
    {
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            Logger.LogError("can't create API KEY", LogLevel.Error, "NONE");
            state.CancelRetry = true;
            if(m_retryCount < 10)
                StartCoroutine(RetryShop());
        }
        else
        {
            NetworkWrapper.Instance.ApiKey = (string)node["key"];

            if (string.IsNullOrEmpty(NetworkWrapper.Instance.ApiKey))
            {
                NetworkWrapper.Instance.GetShopApiKey(ApiKeyHandler);
            }
            else
            {
                if (m_jsonListHandler == null)
                {
                    NetworkWrapper.Instance.GetShopCategoriesList(CatListHandler);
                }
                else
                {
                    CatListHandler(new HttpServiceJSONCall.ConnectionState(), m_jsonListHandler);
                }

                if (m_cardListHandler == null)
                {
                    NetworkWrapper.Instance.GetBoosterInCategoryKey("TACTILEWARS_ITEMCARDS", CardListHandler);
                }
                else
                {
                    CardListHandler(new HttpServiceJSONCall.ConnectionState(), m_cardListHandler);
                }
            } 
        }
    }

    /// <summary>
    /// Waits one second, counts the attempt and asks again; after the tenth retry fails
    /// m_retryCount is 10 and ApiKeyHandler schedules no more.
    /// </summary>
    IEnumerator RetryShop()
    {
        yield return new WaitForSeconds(1);

        m_retryCount++;
        NetworkWrapper.Instance.GetShopApiKey(ApiKeyHandler);
    }

    /// <summary>
    /// A duplicate destroyed in Awake never created an image cache, so it saves nothing and leaves
    /// Instance untouched.
    /// </summary>
    void OnDestroy()
	{
		if (m_imageCache != null)
		{
			m_imageCache.Save();
		}
		if (ShopInfo.Instance == this)
			ShopInfo.Instance = null;
	}

	/// <summary>
	/// On success, caches the answer, resets Boosters and ShopCategoryKey, and queues every
	/// category ID, including those mapping to None. A repeated ID in the list makes Dictionary.Add
	/// throw. The load of the queue head starts on either branch; on an error it uses whatever the
	/// queue still holds, or goes straight to OnAllCategoryLoaded if it is empty.
	/// </summary>
	void CatListHandler(HttpServiceJSONCall.ConnectionState state, JSONNode node)
	{
       if(state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
       {
        Logger.LogError("error list shop", LogLevel.Error, "NONE");
       }
       else
       {
		m_jsonListHandler = node;
		Boosters = new List<Booster>();
		ShopCategoryKey = new Dictionary<int, ShopCategory>();
		JSONArray groups = node as JSONArray;
		if (groups != null)
		{
			for(int i = 0; i < groups.Count; ++i)
			{
				JSONNode n = groups[i];
				string key = (string)n["name"];
				int id = n["id"].AsInt;
				ShopCategoryKey.Add(id,CategoryFromString(key));
				// The first queued ID is requested even when it maps to None; CategoryLoaded skips
				// None IDs only after that.
				m_categorieToLoad.Add(id);
			}
		}
		else
		{
			Logger.LogError("shop error", LogLevel.Error, "NONE");
		}
       }
		if (m_categorieToLoad.Count > 0)
			PreloadCategorie(m_categorieToLoad[0]);
		else
			OnAllCategoryLoaded();
	}

	/// <summary>
	/// Returns -1 before OnAllCategoryLoaded has added the keys, and 0 between that call and a
	/// successful ArticleHandler.
	/// </summary>
	public int GetTokenPrice(ShopTokenItem item)
	{
		if (m_tokenItems.ContainsKey(item))
		{
			return m_tokenItems[item];
		}
		return -1;
	}

	/// <summary>
	/// Resets the retry prices and sets IsReady whatever the status. On OK, each returned article
	/// either updates one of the six token prices or is added to m_retryPrices, where a repeated
	/// non-token ID makes Add throw. It then asks TerritoriesManager to recompute its costs, if
	/// that exists.
	/// </summary>
	public void ArticleHandler(HttpServiceJSONCall.ConnectionState state, JSONNode result)
	{
		m_retryPrices = new Dictionary<int, int>();
		IsReady = true;
		if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.OK)
		{
			JSONArray jsonEvent = result.AsArray;
			foreach (JSONNode node in jsonEvent)
			{
				int articleId = node["id"].AsInt;
				// Casting any int to the enum is allowed; ContainsKey tells whether it is one of
				// the six token articles.
				if (m_tokenItems.ContainsKey((ShopTokenItem)articleId))
				{
					m_tokenItems[(ShopTokenItem)articleId] = node["price"].AsInt;
				}
				else
				{
					m_retryPrices.Add(articleId, node["price"].AsInt);
				}
			}
			if (TerritoriesManager.Instance != null)
			{
				TerritoriesManager.Instance.InitTerritoryStrongCost();
			}
		}
		else
		{
			Logger.LogError("can't get article retry", LogLevel.Error, "NONE");
		}
	}

    /// <summary>
    /// Per-category answers kept across instances, so PreloadCategorie can replay one without a
    /// request.
    /// </summary>
    static Dictionary<int, JSONNode> m_nodeCategoryLoaded = new Dictionary<int, JSONNode>();

	void PreloadCategorie(int categoryID)
	{
		if (m_nodeCategoryLoaded.ContainsKey(categoryID))
		{
			// CategoryLoaded parses only when Status is OK, so this replay relies on a new
			// ConnectionState reporting OK.
			CategoryLoaded(new HttpServiceJSONCall.ConnectionState(), m_nodeCategoryLoaded[categoryID]);
			return;
		}

		NetworkWrapper.Instance.GetBoosterInCategory(categoryID, CategoryLoaded);
	}

	/// <summary>
	/// On an error both dictionaries keep their previous contents. On success they are refilled
	/// from the array; a repeated card key makes Add throw.
	/// </summary>
	void CardListHandler(HttpServiceJSONCall.ConnectionState connectionState, JSONNode jsonNode)
	{
		if(connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
		{
			return;
		}

		m_cardListHandler = jsonNode;
		DictionaryCards.Clear();
		DictionaryCardPrice.Clear();
		foreach (JSONNode node in jsonNode.AsArray.Childs)
		{
			int iD = node["id"].AsInt;
			string key = (string)node["key"];
			DictionaryCards.Add(key, iD);
			DictionaryCardPrice.Add(key, node["price"].AsInt);
		}
	}

	/// <summary>
	/// Indexes the dictionary directly, so it needs ArticleHandler to have run and the ID to be
	/// among the returned retry articles.
	/// </summary>
	public int GetRetryArticlePrice(int ArticleID)
	{
		return m_retryPrices[ArticleID];
	}

	/// <summary>
	/// Returns -1 when no retry prices are loaded or the article at this RetryList position got no
	/// price.
	/// </summary>
	public int GetRetryArticlePriceByIndex(int index)
	{
		if( m_retryPrices == null || m_retryPrices.Count == 0 || m_retryPrices.Count < index )
			return -1;

		if(!m_retryPrices.ContainsKey(RetryList[index]))
		{
			return -1;
		}

		return m_retryPrices[RetryList[index]];
	}

	/// <summary>
	/// Position in RetryList; with the default list, 0 to 4.
	/// </summary>
	public int GetRetryArticleByIndex(int index)
	{
		return RetryList[index];
	}

	/// <summary>
	/// On OK, caches the answer under the head ID and walks the array from last to first, inserting
	/// each booster at index 0, so the category keeps server order at the front of Boosters: for
	/// [A, B, C], C goes in, then B before it, then A, giving A, B, C. The head is removed only
	/// after parsing because CreateNewBooster tags boosters from it.
	/// </summary>
	void CategoryLoaded(HttpServiceJSONCall.ConnectionState state, JSONNode node)
	{
		if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.OK)
		{
			m_nodeCategoryLoaded[m_categorieToLoad[0]] = node;

			JSONArray jsonEvent = node as JSONArray;
			for (int i = jsonEvent.Count - 1; i > -1; --i)
			{
				JSONNode n = jsonEvent[i];
				Booster booster = CreateNewBooster(n);
				if (booster != null)
				{
					Boosters.Insert(0, booster);
				}
			}
			m_categorieToLoad.RemoveAt(0);
			if (m_categorieToLoad.Count > 0)
			{
				ShopCategory categ = GetCateagoryKey(m_categorieToLoad[0]);
				// Drops queued IDs that map to None; for a queue of None, None, Defence, the first
				// two are removed and only the Defence ID is requested.
				while (categ == ShopCategory.None)
				{
					m_categorieToLoad.RemoveAt(0);
					if (m_categorieToLoad.Count > 0)
						categ = GetCateagoryKey(m_categorieToLoad[0]);
					else
						break;
				}
				if (m_categorieToLoad.Count > 0)
					PreloadCategorie(m_categorieToLoad[0]);
				else
					OnAllCategoryLoaded();
			}
			else
			{
				OnAllCategoryLoaded();
			}
		}
		else
		{
			// With no answer while the connection popup is enabled, the head stays queued so the
			// popup's retry loads it again; otherwise the category is dropped and loading moves
			// on.
			int value = m_categorieToLoad[0];
			Logger.LogError("categorie can't be loaded " + value + " : " + GetCateagoryKey(value), LogLevel.Error, "NONE");
			if (node == null && NetworkWrapper.Instance.ConnectionTroublesPopupEnabled)
				return; // not answered: the connection popup's retry asks for this category again
			m_categorieToLoad.RemoveAt(0);
			if (m_categorieToLoad.Count > 0)
				PreloadCategorie(m_categorieToLoad[0]);
			else
				OnAllCategoryLoaded();
		}
	}

	/// <summary>
	/// Requests prices for the five RetryList IDs plus the six token IDs, eleven articles with the
	/// default list, which ArticleHandler then sorts. The literals equal the ShopTokenItem values.
	/// Clearing first keeps the Adds from throwing when this runs again.
	/// </summary>
	void OnAllCategoryLoaded()
	{
		AddEmptyItemToDefense();

		// Copy, so adding the token IDs leaves RetryList itself unchanged.
		List<int> costPrices = new List<int>(RetryList);
		costPrices.Add(7862); // area
		costPrices.Add(7863); // area 2
		costPrices.Add(7865); // rental
		costPrices.Add(7530); // reroll
		costPrices.Add(8102); // boss retry
		costPrices.Add(8103); // boss activation
		
		m_tokenItems.Clear();
		m_tokenItems.Add(ShopTokenItem.AreaDifficulty1, 0);
		m_tokenItems.Add(ShopTokenItem.AreaDifficulty2, 0);
		m_tokenItems.Add(ShopTokenItem.RentAMerc, 0);
		m_tokenItems.Add(ShopTokenItem.Reroll, 0);
		m_tokenItems.Add(ShopTokenItem.BossRetry, 0);
		m_tokenItems.Add(ShopTokenItem.BossActivation, 0);
		NetworkWrapper.Instance.GetArticleID(new List<int>(costPrices), ArticleHandler);
	}

	/// <summary>
	/// Queues the category ID because ReloadHandler finds the category and tags new boosters from
	/// the queue head, then removes that head. GetCateagoryID gives -1 for an unknown category.
	/// </summary>
	public void ReloadCategorieAfterBuying(ShopCategory category)
	{
		//	add category
		m_categorieToLoad.Add(GetCateagoryID(category));
		NetworkWrapper.Instance.GetBoosterInCategory(GetCateagoryID(category), ReloadHandler);
	}

	/// <summary>
	/// Rebuilds the category only when the server count differs from the local one: 4 local and 3
	/// returned triggers a reload, while 4 and 4 leaves the list as it is. Old boosters of the
	/// category are removed, new ones go in at the front in server order, and IsReady is false
	/// during the rebuild. The queue head is removed whatever the outcome.
	/// </summary>
	void ReloadHandler(HttpServiceJSONCall.ConnectionState state, JSONNode node)
	{
		if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.OK)
		{
			//	we should check if something need reloading !!
			JSONArray jsonEvent = node as JSONArray;
			List<Booster> currentBoosters = GetBoosterInCategory(GetCateagoryKey(m_categorieToLoad[0]));
			if (jsonEvent.Count != currentBoosters.Count)
			{
                Debug.Log("RELOAD HANDLER need reload");
				IsReady = false;
				foreach (Booster b in currentBoosters)
				{
					Boosters.Remove(b);
				}
				for (int i = jsonEvent.Count - 1; i > -1; --i)
				{
					JSONNode n = jsonEvent[i];
					Booster booster = CreateNewBooster(n);
					if (booster != null)
					{
						Boosters.Insert(0, booster);
					}
				}
				// Needs a scene object named ShopRoot carrying ShopRootUI.
				GameObject.Find("ShopRoot").GetComponent<ShopRootUI>().OnPreviousPressed();
				IsReady = true;
			}
		}
		//	whatever fails, just forget about updating this categorie
		m_categorieToLoad.RemoveAt(0);
	}

	/// <summary>
	/// Returns a new list in Boosters order, empty when nothing matches.
	/// </summary>
	public List<Booster> GetBoosterInCategory(ShopCategory category)
	{
		List<Booster> res = new List<Booster>();
		foreach (Booster booster in Boosters)
		{
			if (booster.ShopCategory == category)
			{
				res.Add(booster);
			}
		}
		return res;
	}

	/// <summary>
	/// First booster with this article ID, or null.
	/// </summary>
	public Booster GetBoosterByArticleID(int shopItemID)
	{
		foreach (Booster booster in Boosters)
		{
			if (booster.ArticleID == shopItemID)
			{
				return booster;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first booster whose every item entry is exactly this item at this upgrade. Items
	/// [Tank, Tank] at upgrades [2, 2] match (Tank, 2); [Tank, Sniper] does not. A booster with no
	/// items sets neither flag and never matches.
	/// </summary>
	public Booster GetBoosterByMicroItem(CommonLoader.SpecialItem microItem, int upgrade)
	{
		foreach(Booster booster in Boosters)
		{
			bool insideAndCorrect = false;
			bool outsideOrIncorrect = false;
			for(int i = 0; i < booster.UBItem.Count; ++i)
			{
				CommonLoader.SpecialItem boosterItem = booster.UBItem[i];
				if (boosterItem == microItem && upgrade == booster.UBItem_upgrade[i])
				{
					insideAndCorrect = true;
				}
				if (boosterItem != microItem || upgrade != booster.UBItem_upgrade[i])
				{
					//	bought item contains another one
					outsideOrIncorrect = true;
				}
			}
			if (insideAndCorrect && !outsideOrIncorrect)
			{
				return booster;
			}
		}
		return null;
	}

	void AddEmptyItemToDefense()
	{
		Booster b = new Booster();
		b.ShopCategory = ShopCategory.Defence;
	}

	/// <summary>
	/// Turns one article node into a Booster. Each reference becomes a ShopItemDescription typed
	/// from its "type" field, or from the data key for "NOTHING". Any reference left at None
	/// rejects the whole article with null. The rest is folded into counts, currencies and flags,
	/// and the price field chosen by currency.
	/// </summary>
	private Booster CreateNewBooster(JSONNode node)
	{
		Booster b = new Booster();
		List<ShopItemDescription> references = new List<ShopItemDescription>();

		var images = node["image"] as JSONArray;
		var metas = node["metas"] as JSONArray;

		// Each meta's inner "metas" entries give integer names added to its metadata, keyed by the
		// meta ID; a repeated meta ID makes Add throw.
		if (metas != null && metas.Count > 0)
		{
			b.metas = new Dictionary<int, BoosterMeta>();
			for (int i = 0; i < metas.Count; ++i)
			{
				BoosterMeta newMeta = new BoosterMeta();
				var meta = metas[i];
				var tools = meta["metas"] as JSONArray;
				for (int y = 0; y < tools.Count; ++y)
				{
					var metadata = tools[y];
					newMeta.metadata.Add(metadata["name"].AsInt);
				}

				newMeta.ID = meta["id"].AsInt;
				b.metas.Add(meta["id"].AsInt, newMeta);
			}
		}

		JSONArray	references_array = node["references"].AsArray;

		for (int i = 0; i < references_array.Count; ++i)
		{
			JSONNode n = references_array[i];
			ShopItemDescription refer = new ShopItemDescription();
			bool success = true;

			var type = n["type"];
			if (type.Value == "PRISM")
			{
				refer.ShopType = ShopDescriptionType.HardCurrency;
			}
			#region OFFICIAL_CODE
			else if (type.Value == "TACTILWARSCARD")
			#endregion
			{
				refer.ShopType = ShopDescriptionType.Card;
				var reference_tactilewars = n["reference_tactilewars"];
				// Rarity 1 to 3 maps to Silver, Gold and Platinium; any other value keeps the Card
				// type with the default rarity.
				int rarity = reference_tactilewars["rarity"].AsInt;
				
				if (rarity == 1)
				{
					refer.ShopType = ShopDescriptionType.Card;
					refer.CardRarity = CollectionRarity.Silver;
				}
				if (rarity == 2)
				{
					refer.ShopType = ShopDescriptionType.Card;
					refer.CardRarity = CollectionRarity.Gold;
				}
				if (rarity == 3)
				{
					refer.ShopType = ShopDescriptionType.Card;
					refer.CardRarity = CollectionRarity.Platinium;
				}
			}
			else if (type.Value == "NOTHING")
			{
				// The keys are tested with separate ifs, so a later match would overwrite an
				// earlier one; "Tesla" appears twice with the same result. A key matching none
				// leaves ShopType None, which is logged below and rejects the booster.
				var reference_nothing = n["reference_nothing"];
				var data = reference_nothing["data"];
				string key = (string)data["key"];

				if (key == "Mines")
				{
					refer.ShopType = ShopDescriptionType.MacroItem;
					refer.item = CommonLoader.SpecialItem.Bomb;
					refer.ItemUpgrade = 1;
				}

				if(key == "Geyser")
				{
					refer.ShopType = ShopDescriptionType.MacroItem;
					refer.item = CommonLoader.SpecialItem.Geyser;
					refer.ItemUpgrade = 1;
				}

				if(key == "DalleTrap")
				{
					refer.ShopType = ShopDescriptionType.MacroItem;
					refer.item = CommonLoader.SpecialItem.DalleTrap;
					refer.ItemUpgrade = 1;
				}

				if (key == "Tesla")
				{
					refer.ShopType = ShopDescriptionType.MacroItem;
					refer.item = CommonLoader.SpecialItem.Tesla;
					refer.ItemUpgrade = 1;
				}

				if (key == "Turret 1") 
				{
				   refer.ShopType = ShopDescriptionType.MacroItem;
				   refer.item = CommonLoader.SpecialItem.Turret;
				   refer.ItemUpgrade = 1;
				}
    
				if (key == "Turret 2")
				{
				   refer.ShopType = ShopDescriptionType.MacroItem;
				   refer.item = CommonLoader.SpecialItem.Turret;
				   refer.ItemUpgrade = 2;
				}
    
				if (key == "Turret 3")
				{
				   refer.ShopType = ShopDescriptionType.MacroItem;
				   refer.item = CommonLoader.SpecialItem.Turret;
				   refer.ItemUpgrade = 3;
				}
				//   Tank   
				if (key == "Tank 1") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Tank;
				  refer.ItemUpgrade = 1;
				}

				if (key == "Tank 2") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Tank;
				  refer.ItemUpgrade = 2;
				}
				
				if (key == "Tank 3") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Tank;
				  refer.ItemUpgrade = 3;
				}

				//   Cannon   
				if (key == "Cannon 1") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Canon;
				  refer.ItemUpgrade = 1;
				}

				if (key == "Cannon 2") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Canon;
				  refer.ItemUpgrade = 2;
				}
				
				if (key == "Cannon 3") 
				{
				   refer.ShopType = ShopDescriptionType.MacroItem;
				   refer.item = CommonLoader.SpecialItem.Canon;
				   refer.ItemUpgrade = 3;
				}

				// Boss
				if(key == "Boss")
				{
					refer.ShopType = ShopDescriptionType.MacroItem;
					refer.item = CommonLoader.SpecialItem.Tank;
					refer.ItemUpgrade = 1;
				}
				// TRACKER   
				if (key == "Trackers 1") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Soldiers;
				  refer.ItemUpgrade = 1;
				}

				if (key == "Trackers 2") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Soldiers;
				  refer.ItemUpgrade = 2;
				}
				
				if (key == "Trackers 3") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Soldiers;
				  refer.ItemUpgrade = 3;
				}
    
				//   SNIPER   
				if (key == "Snipers 1") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Sniper;
				  refer.ItemUpgrade = 1;
				}

				if (key == "Snipers 2") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Sniper;
				  refer.ItemUpgrade = 2;
				}
				
				if (key == "Snipers 3") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Sniper;
				  refer.ItemUpgrade = 3;
				}

				//   BUNKER   
				if (key == "Bunker 1") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Bunker;
				  refer.ItemUpgrade = 1;
				}

				if (key == "Bunker 2") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Bunker;
				  refer.ItemUpgrade = 2;
				}
				
				if (key == "Bunker 3") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Bunker;
				  refer.ItemUpgrade = 3;
				}

				//   RUCHE   
				if (key == "Ruche 1") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Ruche;
				  refer.ItemUpgrade = 1;
				}

				if (key == "Ruche 2") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Ruche;
				  refer.ItemUpgrade = 2;
				}
				
				if (key == "Ruche 3") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Ruche;
				  refer.ItemUpgrade = 3;
				}
				
				//   TURTLE   
				if (key == "Turtle 1") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Turtle;
				  refer.ItemUpgrade = 1;
				}

				if (key == "Turtle 2") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Turtle;
				  refer.ItemUpgrade = 2;
				}
				
				if (key == "Turtle 3") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Turtle;
				  refer.ItemUpgrade = 3;
				}
    
				//   RotoTank   
				if (key == "Rototank 1") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.RotoTank;
				  refer.ItemUpgrade = 1;
				}

				if (key == "Rototank 2") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.RotoTank;
				  refer.ItemUpgrade = 2;
				}
				
				if (key == "Rototank 3") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.RotoTank;
				  refer.ItemUpgrade = 3;
				}

				//   Van   
				if (key == "Van 1") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Van;
				  refer.ItemUpgrade = 1;
				}

				if (key == "Van 2") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Van;
				  refer.ItemUpgrade = 2;
				}
				
				if (key == "Van 3") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Van;
				  refer.ItemUpgrade = 3;
				}

				//   Dalle   
				if (key == "Dalle") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.DalleTrap;
				  refer.ItemUpgrade = 1;
				}
				//   Tesla   
				if (key == "Tesla") 
				{
				  refer.ShopType = ShopDescriptionType.MacroItem;
				  refer.item = CommonLoader.SpecialItem.Tesla;
				  refer.ItemUpgrade = 1;
				}
				// Cards
				if (key == "Carte_argent")
				{
					refer.ShopType = ShopDescriptionType.Card;
					refer.CardRarity = CollectionRarity.Silver;
				}
				if (key == "Carte_or")
				{
					refer.ShopType = ShopDescriptionType.Card;
					refer.CardRarity = CollectionRarity.Gold;
				}
				if (key == "Carte_platine")
				{
					refer.ShopType = ShopDescriptionType.Card;
					refer.CardRarity = CollectionRarity.Platinium;
				}

				if (key == "Prisms")
				{
					refer.ShopType = ShopDescriptionType.HardCurrency;
				}

				if (key == "Or")
				{
					refer.ShopType = ShopDescriptionType.SoftCurrency;
				}

				if (key == "Nom_or")
				{
					refer.ShopType = ShopDescriptionType.Special;
					refer.PurchaseName = "Gold_Name";

				}
				if (key == "Unique")
				{
					refer.ShopType = ShopDescriptionType.Unique;
				}
				if (key == "Random")
				{
					refer.ShopType = ShopDescriptionType.Random_Pack;
				}
				if (key == "Soft currency")
				{
					refer.ShopType = ShopDescriptionType.SoftCurrency;
				}

				if(refer.ShopType == ShopDescriptionType.None)
				{
					Logger.LogError("Unkown reference Type in create booster" + key, LogLevel.Error, "NONE");
    			}
			}
			else if(type.Value == "TACTILWARSCOLORCHANGE")
			{
				// Color names map to indices 0 to 5; an unknown name keeps the default ItemUpgrade
				// but still gets the Color type.
				string key = (string)n["name"];
				if(key == "Bleu")
				{
					refer.ItemUpgrade = 0;
				}
				else if (key == "Vert")
				{
					refer.ItemUpgrade = 1;
				}
				else if( key == "Jaune")
				{
					refer.ItemUpgrade = 2;
				}
				else if (key == "Rose")
				{
					refer.ItemUpgrade = 3;
				}
				else if (key == "Rouge")
				{
					refer.ItemUpgrade = 4;
				}
				else if (key == "Violet")
				{
					refer.ItemUpgrade = 5;
				}

				refer.ShopType = ShopDescriptionType.Color;
			}
			else if(type.Value == "KARD")
			{
				refer.ShopType = ShopDescriptionType.Card;
			}
			else if(type.Value == "TACTILWARSBOSS")
			{
				refer.ShopType = ShopDescriptionType.Unique;
			}
			else if(type.Value == "TACTILWARSKEY")
			{
				refer.ShopType = ShopDescriptionType.Key;
			}
			else if(type.Value == "TACTILWARSXP")
			{
				refer.ShopType = ShopDescriptionType.XP;
			}
			else
			{
				// An unknown type leaves ShopType unset, so the None check in the loop below
				// returns null for the booster.
				Logger.LogError("Unkown reference Type in create booster " + type.Value, LogLevel.Error, "NONE");
			}
            refer.Quantity = n["quantity"].AsInt;
			if (success)
			{
				references.Add(refer);
			}
			else
			{
				return null;
			}
		}
		foreach(ShopItemDescription item in references)
		{
			if (item.ShopType == ShopDescriptionType.None)
			{
				Logger.LogError("Unkown reference Type in create booster", LogLevel.Error, "NONE");
				return null;
			}
			// Reads the queue head, which is why callers remove it only after this returns; a
			// booster with no references keeps the default category and visibility.
			b.ShopCategory = GetCateagoryKey(m_categorieToLoad[0]);
			b.Visible = true;

			if (item.ShopType == ShopDescriptionType.MacroItem)
			{
				// One entry per unit: a Turret 3 reference with quantity 2 adds two Turret entries
				// at upgrade 3 and raises UBCount by 2.
				for (int i = 0; i < item.Quantity; i++)
				{
					b.UBCount++;
					b.UBItem.Add(item.item);
					b.UBItem_upgrade.Add(item.ItemUpgrade);
				}
			}

			if (item.ShopType == ShopDescriptionType.Card)
			{
				for (int i = 0; i < item.Quantity; i++)
				{
					b.CardsRarity.Add(item.CardRarity);
				}
			}

			if (item.ShopType == ShopDescriptionType.SoftCurrency)
			{
				// Assigned rather than added, so with several soft-currency references the last
				// one's quantity stays.
				b.SoftPurse = item.Quantity;
			}

			if (item.ShopType == ShopDescriptionType.Key)
			{
				b.KeyQuantity = item.Quantity;
			}

			if (item.ShopType == ShopDescriptionType.XP)
			{
				// Each XP unit is worth 200, so quantity 3 gives 600.
				b.XPQuantity = item.Quantity * 200;
			}

			if (item.ShopType == ShopDescriptionType.Special)
			{
				b.PurchasedNames.Add(item.PurchaseName);
			}

			if (item.ShopType == ShopDescriptionType.HardCurrency)
			{
				b.HardPurse = item.Quantity;
			}
			if (item.ShopType == ShopDescriptionType.Random_Pack)
			{
				b.RandomCount = item.Quantity;
				b.isRandom = true;
			}

			if (item.ShopType == ShopDescriptionType.Unique)
			{
				b.isUnique = true;
			}
			if(item.ShopType == ShopDescriptionType.Color)
			{
				b.NewColor = item.ItemUpgrade;
			}
		}
		var id = (string)node["key"];
		// ID takes the subtitle, while Key below takes the "key" field.
		b.ID = (string)node["subtitle"];

		b.Description = (string)node["description"];
		b.ArticleID = node["id"].AsInt;
		b.Promo = new Promotion(node["promo"].AsArray);
		b.StartDate = ParseDate((string)node["startdate"]);
		b.EndDate = ParseDate((string)node["enddate"]);
		b.Key = id;

		var illustrations = node["media"].AsArray;
		if (illustrations != null)
		{
			b.PicturesURL = new List<string>();
			b.PictureUrlDico = new Dictionary<string, string>();
			int pictureNumber = 0;
			foreach (var illustration in illustrations.Childs)
			{
				// ToString gives the JSON text with its quotes, so the quotes are stripped, and
				// "50_50" in the path becomes "200_200". PictureUrlDico stores the raw url without
				// either change, and a repeated key there makes Add throw.
				string url = illustration["url"].ToString().Replace("50_50", "200_200").Replace("\"", string.Empty);
				b.PicturesURL.Add(url);
				if(illustration["key"] != null)
					b.PictureUrlDico.Add((string)illustration["key"], (string)illustration["url"]);
				pictureNumber++;
			}
		}

		string currency = (string)node["currency"];

		// "SFT" sets CostWeak and "PRI" sets CostStrong; "FAK" stores the article name as
		// CostRealID and is the only currency that marks IsRealCurency.
		if (currency == "SFT")
		{
			b.CostWeak = node["price"].AsInt;
		}

		if (currency == "PRI")
		{
			b.CostStrong = node["price"].AsInt;
		}

		if (currency == "FAK")
		{
			b.CostRealID = (string)node["name"];
		}

		b.IsRealCurency = (currency == "FAK");
		return b;
	}

	/// <summary>
	/// Splitting "YYYY-MM-DDThh:mm:ss+hh:mm" on '-', 'T', ':' and '+' puts year, month, day, hour
	/// and minute in parts 0 to 4; seconds and offset are ignored. Empty, null or "null" input
	/// gives DateTime.MinValue. A part that fails TryParse becomes 0, and a month or day of 0 makes
	/// the DateTime constructor throw.
	/// </summary>
	private DateTime ParseDate(string entry)
	{
		if (string.IsNullOrEmpty(entry) || entry == "null")
			return DateTime.MinValue;
		string[] parts = entry.Split('-', 'T', ':', '+');
		int year;
		int.TryParse (parts [0], out year);
		int month;
		int.TryParse (parts [1], out month);
		int day;
		int.TryParse (parts [2], out day);
		int hour;
		int.TryParse (parts [3], out hour);
		int minute;
		int.TryParse (parts [4], out minute);
		DateTime date = new DateTime (year, month, day, hour, minute, 0);
		return date;
	}

    #endregion

    public ImageCache GetIlluLoader()
    {
        return m_imageCache;
    }

    /// <summary>
    /// Gives None for IDs missing from the category list.
    /// </summary>
    public ShopCategory GetCateagoryKey(int id)
    {
        if (ShopCategoryKey.ContainsKey(id) == true)
            return ShopCategoryKey[id];
        else
            return ShopCategory.None;
    }
    /// <summary>
    /// Returns the first ID found for the category in dictionary order, or -1 if none maps to it.
    /// </summary>
    public int GetCateagoryID(ShopCategory category)
    {
        foreach (KeyValuePair<int, ShopCategory> item in ShopCategoryKey)
        {
            if (item.Value == category)
            {
                return item.Key;
            }
        }
        return -1;
    }

    /// <summary>
    /// Exact, case-sensitive names; anything else maps to None, which CategoryLoaded skips.
    /// </summary>
    ShopCategory CategoryFromString(string categoryName)
    {
        switch (categoryName)
        {
            case "Defenses": return ShopCategory.Defence;
            case "Tresor": return ShopCategory.Tresor;
            case "Promotions": return ShopCategory.Promotion;
            case "Skins": return ShopCategory.Skin;
            case "Repaint": return ShopCategory.Repaint;
            case "Boosters": return ShopCategory.Booster;
            default: return ShopCategory.None;
        }
    }
}
