/*
 * Queues booster objects and presents them one at a time at the center anchor behind a grey
 * overlay with a collection button. CreateBoosterFromRewardHander builds a booster from a JSON
 * reward, fills it with card, currency and key rewards, and queues it. AddBooster queues an
 * existing booster. Update takes the head of the queue once nothing is being shown and starts its
 * appearance. The booster calls OnOpenningFinished when it is done, and this either moves on to
 * the next booster or fades the overlay out and hands the camera back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class BoosterArea : MonoBehaviour {

	public GameObject LeftAnchor;
	public GameObject BottomLeftAnchor;
	public GameObject CenterAnchor;
	public GameObject Grey;
	public GameObject CollectionButton;
	public GameObject DoubleLabel;
	public GameObject MacroBoosterPrefab;

	List<GameObject>	m_boosters;
	/// <summary>
	/// True from the moment Update presents the head booster until OnOpenningFinished runs. It
	/// keeps Update from presenting the same booster again.
	/// </summary>
	bool				m_isBlocking	= false;

	public bool IsActive
	{
		get { return m_isBlocking; }
	}

	public void Start()
	{
		Grey.GetComponent<UITexture>().alpha = 0.0f;
		Grey.SetActive(false);

		CollectionButton.GetComponent<UIWidget>().alpha = 0.0f;
		CollectionButton.SetActive(false);

		m_boosters = new List<GameObject>();
	}

	public void OnClic()
	{
	}

	public int BoosterCount()
	{
		return m_boosters.Count;
	}

	public void Update()
	{
		if (LevelCreationSubMenus.MenuActivated) {
			return;
		}
		// Nothing is presented while the level creation sub menu is open, so queued boosters wait
		// until it closes.
		if (m_boosters.Count > 0 && !m_isBlocking)
		{
			m_isBlocking = true;
			m_boosters[0].transform.parent = CenterAnchor.transform;
			m_boosters[0].transform.localPosition = Vector3.zero;
			m_boosters[0].GetComponent<MacroBooster>().SetOpenable(true);
			m_boosters[0].GetComponent<SpriteAnimable>().PlayAnimation("Out");
			StartCoroutine(PlayAppear());
		}
	}

	/// <summary>
	/// Runs after the "Out" animation has started and indexes the head booster again, which assumes
	/// the queue has not changed during the half-second wait.
	/// </summary>
	IEnumerator PlayAppear()
	{
		yield return new WaitForSeconds(0.5f);
		m_boosters[0].GetComponent<SpriteAnimable>().PlayAnimation("Appear2");
		AudioController.Play ("Gui_Booster_Opening");
	}

	/// <summary>
	/// With tween set, both widgets restart from zero alpha and fade in over 0.2 s to 0.5 and 1.
	/// Otherwise they jump to those values. In both cases the camera flags are set until
	/// DisableGrey clears them.
	/// </summary>
	public void ActiveGrey(bool tween = false)
	{
		if (tween) {
			Grey.GetComponent<UIWidget>().alpha = 0.0f;
			CollectionButton.GetComponent<UIWidget>().alpha = 0.0f;
			TweenAlpha.Begin(Grey, 0.2f, 0.5f);
			TweenAlpha.Begin(CollectionButton, 0.2f, 1.0f);
		} else {
			Grey.GetComponent<UIWidget>().alpha = 0.5f;
			CollectionButton.GetComponent<UIWidget>().alpha = 1.0f;
		}
		Grey.SetActive(true);
		CollectionButton.SetActive(true);

		CreationCameraUpdater.DisableCamera = true;
		CreationCameraUpdater.DontBlockCamera = true;
	}

	/// <summary>
	/// An articleID of -1 gets a fixed texture. Any other ID goes through MacroBooster.loadTexture,
	/// which falls back to the silver texture for unknown IDs.
	/// </summary>
	public void CreateBoosterFromRewardHander(JSONNode node, int articleID)
	{
		ActiveGrey();
		
		GameObject gameObject	= Instantiate(MacroBoosterPrefab) as GameObject;
		gameObject.transform.parent		= transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;

		MacroBooster booster = gameObject.GetComponent<MacroBooster>();
		if (articleID == -1) {
			Texture texture = Resources.Load("Boosters/Booster_Free_Bronze") as Texture;
			booster.Visual.mainTexture = texture;
		} else {
			booster.loadTexture(articleID);
		}
		
		booster.SetArea(this, CollectionButton, BottomLeftAnchor, DoubleLabel);
		
		int normalCount = 0;
		int doubleCount = 0;

		JSONNode drops;
		JSONNode gold;

		// Accepts the reward either wrapped under a "return" key or with "drop" at the top level.
		if (node["return"] != null) {
			drops = node["return"]["drop"];
			gold = node["return"]["gold"];
		} else {
			drops = node["drop"];
		}

		int goldQuantity = 0;

		foreach (JSONNode drop in drops.AsArray) {
			JSONNode			HC			= drop["HC"];
			JSONNode			SC			= drop["SC"];
			JSONNode			keys		= drop["KEYS"];
			
			// Each drop gives exactly one reward, checked in order "HC", "SC", "KEYS", and then a
			// card. Keys also update the player's key total immediately, not when the booster
			// opens.
			if (HC != null) {
				booster.AddHC(HC.AsInt);
			} else if (SC != null) {
				booster.AddSC(SC.AsInt);
			} else if (keys != null) {
				booster.AddKey(keys.AsInt);				
				GameTools.Player.Keys += keys.AsInt;
				if (LevelCreation.Instance != null) {
					LevelCreation.Instance.UpdateKeys();
				}
			} else {
				int item_id				= drop["item_id"].AsInt;
				int card_id				= drop["card_id"].AsInt;
				int prisms_given		= drop["prisms_given"].AsInt;
				int gold_given			= drop["gold_given"].AsInt;
				
				CollectionItem item		= CollectionManager.GetCollectionItem(item_id);
				CollectionRarity rarity = item.Parts[card_id].Rarity;
				
				// A card that also gives gold or prisms counts as a double. These counts feed only
				// the analytics call.
				if (gold_given > 0 || prisms_given > 0) {
					doubleCount++;
				} else {
					normalCount++;
				}

				goldQuantity += gold_given;
				
				booster.AddCard(item_id, card_id, (int)rarity, prisms_given, gold_given);
			}
		}
		
		m_boosters.Add(gameObject);

		Analytics.Instance.BuyBooster(articleID, normalCount, doubleCount);
	}

	/// <summary>
	/// Assumes the caller is the head of the queue. Clearing m_isBlocking lets the next Update
	/// present the next booster.
	/// </summary>
	public void OnOpenningFinished()
	{
		m_boosters.RemoveAt(0);
		if (m_boosters.Count > 0)
		{
			m_boosters[0].transform.parent = CenterAnchor.transform;
		}
		else
		{
			TweenAlpha.Begin(Grey, 0.2f, 0.0f);
			TweenAlpha.Begin(CollectionButton, 0.2f, 0.0f);
			StartCoroutine(DisableGrey());
		}
		m_isBlocking = false;
	}

	public void AddBooster(MacroBooster booster, int itemID, int cardID)
	{
		booster.SetArea(this, CollectionButton, BottomLeftAnchor, DoubleLabel);
		
		CollectionItem item			= CollectionManager.GetCollectionItem(itemID);
		CollectionRarity rarity		= item.Parts[cardID].Rarity;


		// Builds the collection key from item and part IDs, for example item 12 with part 3 gives
		// "12_3". The card is added only when that state is false, but the booster is queued
		// either way.
		if (GameTools.Player.Collection.GetPartState(item.ID + "_" + item.Parts[cardID].ID) == false) {
			booster.AddCard(itemID, cardID, (int)rarity, 0, 0);
		}

		m_boosters.Add (booster.gameObject);
	}

	/// <summary>
	/// Camera flags are restored at once. The objects are deactivated only after the 0.2 s fade
	/// started in OnOpenningFinished has had time to finish.
	/// </summary>
	IEnumerator DisableGrey()
	{
		CreationCameraUpdater.DisableCamera = false;
		CreationCameraUpdater.DontBlockCamera = false;
		yield return new WaitForSeconds(0.2f);

		Grey.SetActive(false);
		CollectionButton.SetActive(false);
	}
}
