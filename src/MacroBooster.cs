/*
 * One booster pack that holds reward objects and plays their reveal when clicked. BoosterArea
 * calls SetArea first and then the Add methods. Each Add method creates a reward from the prefab
 * as a child at the origin, passes it the anchor and button references captured by SetArea, builds
 * it and appends it. Clicking runs OpenAnimation, which drops the pack, deals the rewards into a
 * staggered grid, removes them (doubles last, with a banner), and grants the accumulated prisms
 * and gold. It then notifies the area and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MacroBooster : MonoBehaviour {
	
	public MapCreationBoosterReward	MacroBoosterRewardPrefab;
	public UITexture				Visual;

	/// <summary>
	/// Rewards in the order they were added, which is the order they are dealt and removed.
	/// </summary>
	List<MapCreationBoosterReward>	m_rewards;

	BoosterArea			m_area;
	GameObject			m_bottomLeftAnchor;
	GameObject			m_collectionButton;
	GameObject			m_doublePanel;

	/// <summary>
	/// Accumulated by AddCard and granted only at the end of OpenAnimation.
	/// </summary>
	int					m_prismToGive	= 0;
	int					m_goldToGive	= 0;

	/// <summary>
	/// Article IDs compared in loadTexture.
	/// </summary>
	public const int SilverArticle		= 7901;
	public const int GoldArticle		= 7902;
	public const int PlatiniumArticle	= 7903;
	public const int CarrerArticle		= 7916;
	public const int ApparenceArticle	= 7914;
	public const int AttackArticle		= 7915;
	public const int BossArticle		= 8006;

	/// <summary>
	/// Starts non-clickable. BoosterArea enables clicking only when the booster reaches the center.
	/// </summary>
	void Awake()
	{
		SetOpenable(false);
		m_rewards				= new List<MapCreationBoosterReward>();
	}

	/// <summary>
	/// The collider is disabled so a second click cannot start the animation twice.
	/// </summary>
	public void OnClic()
	{
		AudioController.Play("Gui_Click_Gen");
		collider.enabled = false;
		StartCoroutine(OpenAnimation());
	}

	/// <summary>
	/// Each matching check overwrites the name, and an ID matching none of them keeps the silver
	/// texture. The texture is loaded from the "Boosters/" resources folder.
	/// </summary>
	public void loadTexture(int articleID) {
		string textureName = "Booster_Random_Silver";

		if (articleID == GoldArticle) {
			textureName = "Booster_Random_Gold";
		}
		if (articleID == PlatiniumArticle) {
			textureName = "Booster_Random_Platinium";
		}
		if (articleID == CarrerArticle) {
			textureName = "Booster_Cat_Prog";
		}
		if (articleID == AttackArticle) {
			textureName = "Booster_Cat_Mercs";
		}
		if (articleID == ApparenceArticle) {
			textureName = "Booster_Cat_Custom";
		}
		if (articleID == BossArticle) {
			textureName = "Booster_Cat_Boss";
		}

		Texture texture = Resources.Load("Boosters/" + textureName) as Texture;
		Visual.mainTexture = texture;

	}

	IEnumerator OpenAnimation()
	{
		// The two extra curve keys bend the tween so the pack dips before it moves on to its final
		// position.
		TweenPosition tweener = TweenPosition.Begin(gameObject, 0.3f, new Vector3(0,-330));
		tweener.animationCurve.AddKey(0.2f, -0.2f);
		tweener.animationCurve.AddKey(0.7f, 0.9f);
		AudioController.Play("Gui_Booster_GetDown");
		yield return new WaitForSeconds(0.5f);
		GetComponent<SpriteAnimable>().PlayAnimation("Open");
		AudioController.Play("Gui_Booster_TopCutting");
		yield return new WaitForSeconds(1f);
		// Rewards are laid out in 4 columns by 2 rows. Odd rows are shifted right by 75, and each
		// further group of 8 is offset by 5 right and 5 down.
		int currentLine = 0;
		int currentCollumn = 0;
		float overCardOffset = 0f;

		for (int i = 0; i < m_rewards.Count; ++i) {
			AudioController.Play("Gui_Booster_DistributionShot");
			MapCreationBoosterReward reward = m_rewards[i];
			reward.transform.parent = this.transform.parent;
			reward.transform.localScale = Vector3.one;
			// Worked positions: reward 0 lands at (-265, 150), reward 4 at (-190, -25), and reward
			// 8, after the offset grows to 5, at (-260, 145).
			TweenPosition.Begin(reward.gameObject, 0.3f, new Vector3(150f * currentCollumn - 265f + (currentLine%2) * 75f + overCardOffset, -currentLine * 175f + 150f - overCardOffset,  0f));
			currentCollumn++;
			if (currentCollumn == 4) {
				currentCollumn = 0;
				currentLine++;
			}
			// The row only equals 2 right after the eighth card of a group, so the offset grows
			// once per 8 rewards before the row wraps to 0.
			if (currentLine == 2) {
				overCardOffset += 5f;
			}
			currentLine %= 2;
			GetComponent<SpriteAnimable>().PlayAnimation("Spit");
			// Waits for each reward's own exit coroutine, so rewards come out one after another
			// rather than all at once.
			yield return StartCoroutine(reward.OutOfBooster());
		}
		yield return new WaitForSeconds(0.5f);
		int double_Count = 0;
		// Non-double rewards disappear at 0.1 s intervals. Doubles stay until after the banner.
		for (int i = 0; i < m_rewards.Count; ++i) {
			MapCreationBoosterReward reward = m_rewards[i];
			if (!reward.IsDouble()) {
				reward.Disapear();
			} else {
				double_Count++;
			}
			yield return new WaitForSeconds(0.1f);
		}

		// The banner text is "Card_Double_2" for more than one double and "Card_Double" for
		// exactly one.
		if (double_Count > 0) {
			yield return new WaitForSeconds(1f);
			
			m_doublePanel.GetComponent<UILabel>().text = (double_Count > 1 ? "Card_Double_2" : "Card_Double");
			m_doublePanel.GetComponent<SpriteAnimable>().PlayAnimation("Show");
			yield return new WaitForSeconds(2f);

			for (int i = 0; i < m_rewards.Count; ++i) {
				MapCreationBoosterReward reward = m_rewards[i];
				if (reward.IsDouble()) {
					reward.Disapear();
				}
			}
		}

		yield return new WaitForSeconds(0.25f);
		TweenAlpha.Begin(gameObject, 0.3f, 0f);

		yield return new WaitForSeconds(1.5f);
		// Started on LevelCreation.Instance so these coroutines keep running after this object is
		// destroyed a few lines later.
		if (m_prismToGive > 0) {
			LevelCreation.Instance.StartCoroutine(LevelCreation.Instance.AddPlayerPrism(m_prismToGive, 0, 0f));
		}
		if (m_goldToGive > 0) {
			LevelCreation.Instance.StartCoroutine(LevelCreation.Instance.AddPlayerMoney(m_goldToGive, 0, 0f, true));
		}
		// The area must be notified before destruction so it dequeues this booster and can present
		// the next one.
		m_area.OnOpenningFinished();
		GameObject.Destroy(gameObject);
	}

	/// <summary>
	/// Must be called before any Add method, because those methods copy the anchor and button
	/// references when each reward is created.
	/// </summary>
	public void SetArea(BoosterArea area, GameObject collectionButton, GameObject anchor, GameObject DoublePanel)
	{
		m_area						= area;
		m_collectionButton	= collectionButton;
		m_bottomLeftAnchor			= anchor;
		m_doublePanel				= DoublePanel;
	}

	/// <summary>
	/// Generic reward with no count set, unlike the currency methods below that set RewardCount.
	/// </summary>
	public void AddReward(MacroBoosterRewardType type, int quantity = 1)
	{
		MapCreationBoosterReward macroBoosterReward	= Instantiate(MacroBoosterRewardPrefab) as MapCreationBoosterReward;
		macroBoosterReward.transform.parent			= transform;
		macroBoosterReward.transform.localPosition	= Vector3.zero;
		macroBoosterReward.transform.localScale		= Vector3.one;
		macroBoosterReward.RewardType					= type;
		
		macroBoosterReward.bottomLeftAnchor	= m_bottomLeftAnchor;
		macroBoosterReward.CollectionButton	= m_collectionButton;
		
		macroBoosterReward.Build();
		
		m_rewards.Add(macroBoosterReward);
	}

	public void AddCard(int itemID, int card_ID, int rarity, int prismsGiven, int goldGiven)
	{

		MapCreationBoosterReward macroBoosterReward	= Instantiate(MacroBoosterRewardPrefab) as MapCreationBoosterReward;

		// Rarities 0, 1 and 2 each increment a different counter by one. Other values add nothing.
		if (rarity == 0) {
			SuccesManager.Instance.AddVarData("AP018", 1);
		}
		if (rarity == 1) {
			SuccesManager.Instance.AddVarData("AP019", 1);
		}
		if (rarity == 2) {
			SuccesManager.Instance.AddVarData("AP020", 1);
		}

		macroBoosterReward.transform.parent			= transform;
		macroBoosterReward.transform.localPosition	= Vector3.zero;
		macroBoosterReward.transform.localScale		= Vector3.one;
		// The integer rarity is cast directly, so rarity values must match the underlying values
		// of MacroBoosterRewardType.
		macroBoosterReward.RewardType					= (MacroBoosterRewardType)rarity;

		// The card is flagged as a double when it also gives any prisms or gold.
		macroBoosterReward.SetCardParameter(itemID, card_ID, prismsGiven > 0 || goldGiven > 0);
		m_prismToGive += prismsGiven;
		m_goldToGive += goldGiven;

		macroBoosterReward.bottomLeftAnchor	= m_bottomLeftAnchor;
		macroBoosterReward.CollectionButton	= m_collectionButton;
		
		macroBoosterReward.Build();
		
		m_rewards.Add(macroBoosterReward);
	}

	public void AddMoney(int moneyCount)
	{
		MapCreationBoosterReward macroBoosterReward	= Instantiate(MacroBoosterRewardPrefab) as MapCreationBoosterReward;
		macroBoosterReward.transform.parent			= transform;
		macroBoosterReward.transform.localPosition	= Vector3.zero;
		macroBoosterReward.transform.localScale		= Vector3.one;
		macroBoosterReward.RewardType				= MacroBoosterRewardType.Gold;
		
		macroBoosterReward.bottomLeftAnchor	= m_bottomLeftAnchor;
		macroBoosterReward.CollectionButton	= m_collectionButton;
		
		macroBoosterReward.RewardCount				= moneyCount;
		
		macroBoosterReward.Build();

		m_rewards.Add(macroBoosterReward);
	}

	public void AddHC(int count)
	{
		MapCreationBoosterReward macroBoosterReward	= Instantiate(MacroBoosterRewardPrefab) as MapCreationBoosterReward;
		macroBoosterReward.transform.parent			= transform;
		macroBoosterReward.transform.localPosition	= Vector3.zero;
		macroBoosterReward.transform.localScale		= Vector3.one;
		macroBoosterReward.RewardType				= MacroBoosterRewardType.HC;
		
		macroBoosterReward.bottomLeftAnchor	= m_bottomLeftAnchor;
		macroBoosterReward.CollectionButton	= m_collectionButton;
		
		macroBoosterReward.RewardCount				= count;
		
		macroBoosterReward.Build();
		
		m_rewards.Add(macroBoosterReward);
	}
	public void AddKey(int count)
	{
		MapCreationBoosterReward macroBoosterReward	= Instantiate(MacroBoosterRewardPrefab) as MapCreationBoosterReward;
		macroBoosterReward.transform.parent			= transform;
		macroBoosterReward.transform.localPosition	= Vector3.zero;
		macroBoosterReward.transform.localScale		= Vector3.one;
		macroBoosterReward.RewardType				= MacroBoosterRewardType.Key;
		
		macroBoosterReward.bottomLeftAnchor	= m_bottomLeftAnchor;
		macroBoosterReward.CollectionButton	= m_collectionButton;
		
		macroBoosterReward.RewardCount				= count;
		
		macroBoosterReward.Build();
		
		m_rewards.Add(macroBoosterReward);
	}

	public void AddXP(int count)
	{
		MapCreationBoosterReward macroBoosterReward	= Instantiate(MacroBoosterRewardPrefab) as MapCreationBoosterReward;
		macroBoosterReward.transform.parent			= transform;
		macroBoosterReward.transform.localPosition	= Vector3.zero;
		macroBoosterReward.transform.localScale		= Vector3.one;
		macroBoosterReward.RewardType				= MacroBoosterRewardType.XP;

		macroBoosterReward.bottomLeftAnchor	= m_bottomLeftAnchor;
		macroBoosterReward.CollectionButton	= m_collectionButton;

		macroBoosterReward.RewardCount				= count;

		macroBoosterReward.Build();
		
		m_rewards.Add(macroBoosterReward);
	}

	public void AddSC(int count)
	{
		MapCreationBoosterReward macroBoosterReward	= Instantiate(MacroBoosterRewardPrefab) as MapCreationBoosterReward;
		macroBoosterReward.transform.parent			= transform;
		macroBoosterReward.transform.localPosition	= Vector3.zero;
		macroBoosterReward.transform.localScale		= Vector3.one;
		macroBoosterReward.RewardType				= MacroBoosterRewardType.SC;
		
		macroBoosterReward.bottomLeftAnchor	= m_bottomLeftAnchor;
		macroBoosterReward.CollectionButton	= m_collectionButton;
		
		macroBoosterReward.RewardCount				= count;
		
		macroBoosterReward.Build();

		m_rewards.Add(macroBoosterReward);
	}

	/// <summary>
	/// Toggles both the button and the box collider, so a disabled booster neither reacts visually
	/// nor receives clicks.
	/// </summary>
	public void SetOpenable(bool openable)
	{
		GetComponent<UIButton>().enabled = openable;
		GetComponent<BoxCollider>().enabled = openable;
	}

	public void Gui_Booster_Push_Rnd()
	{
		AudioController.Play("Gui_Booster_Push_Rnd");
	}
}
