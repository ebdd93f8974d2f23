using System.Collections;
using UnityEngine;

// One reward coming out of an opened booster: a card (new, or double and paid back) or an amount of gold, prisms, keys or XP.
public class MapCreationBoosterReward : MonoBehaviour
{
	public MacroBoosterRewardType RewardType;
	public int RewardCount;
	public GameObject CollectionButton;
	public GameObject bottomLeftAnchor;
	public UISprite Visual;
	public UILabel CountLabel;

	int m_itemID = -1;
	int m_cardID = -1;
	bool m_isDouble;

	public void SetCardParameter(int itemID, int cardID, bool isDouble)
	{
		m_itemID = itemID;
		m_cardID = cardID;
		m_isDouble = isDouble;
	}

	public bool IsDouble()
	{
		return m_isDouble;
	}

	bool IsCard
	{
		get { return RewardType <= MacroBoosterRewardType.CardPlatinium; }
	}

	public void Build()
	{
		if (Visual != null)
			Visual.spriteName = "Booster_Reward_" + RewardType;
		if (CountLabel != null)
			CountLabel.text = IsCard ? string.Empty : "+" + RewardCount;
		transform.localScale = Vector3.zero;
	}

	public IEnumerator OutOfBooster()
	{
		TweenScale.Begin(gameObject, 0.2f, Vector3.one);
		yield return new WaitForSeconds(0.2f);
	}

	// Flies to the collection button (new card, which joins the collection) or to the purse, then goes.
	public void Disapear()
	{
		GameObject target = IsCard ? CollectionButton : bottomLeftAnchor;
		if (IsCard && !m_isDouble && GameTools.Player != null && GameTools.Player.Collection != null)
			GameTools.Player.Collection.UnlockSpecificCard(m_itemID, m_cardID);
		if (target != null)
		{
			TweenPosition tween = TweenPosition.Begin(gameObject, 0.3f, transform.parent.InverseTransformPoint(target.transform.position));
			tween.delay = 0f;
		}
		TweenScale.Begin(gameObject, 0.3f, Vector3.zero);
		Destroy(gameObject, 0.35f);
	}
}
