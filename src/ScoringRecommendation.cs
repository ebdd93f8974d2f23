using System;
using System.Collections.Generic;
using UnityEngine;

// After a lost fight: "this mercenary beats what killed you", with an offer to buy its missing cards with prisms and retry.
public class ScoringRecommendation : MonoBehaviour
{
	public Action BuyValidate;
	public Action DenyBuy;
	public UILabel PriceLabel;
	public UISprite MercenarySprite;
	public UISprite EnemySprite;

	MercenariesManager.MercenaryInfos m_mercenary;
	int m_price;

	public void InitialisePopup(int deadliestUnit, MercenariesManager.MercenaryInfos mercenary, int price)
	{
		m_mercenary = mercenary;
		m_price = price;
		if (PriceLabel != null)
			PriceLabel.text = price.ToString();
		if (MercenarySprite != null && mercenary != null)
			MercenarySprite.spriteName = mercenary.UITextureName;
		if (EnemySprite != null)
			EnemySprite.spriteName = "Unit_" + deadliestUnit;
	}

	public void ShowPopup()
	{
		TweenScale.Begin(gameObject, 0.2f, Vector3.one);
	}

	public void HidePopup()
	{
		TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
	}

	// The shop articles of the recommended mercenary's cards the player lacks.
	public List<int> GetMercsItemToBuy()
	{
		List<int> articles = new List<int>();
		if (m_mercenary == null || GameTools.Player == null || ShopInfo.Instance == null)
			return articles;
		CollectionItem item = CollectionManager.GetCollectionItem(m_mercenary.Index);
		if (item == null)
			return articles;
		foreach (CollectionPart part in item.Parts)
		{
			int article;
			string key = item.ID + "_" + part.ID;
			if (!GameTools.Player.Collection.GetPartState(key) && ShopInfo.Instance.DictionaryCards.TryGetValue(key, out article))
				articles.Add(article);
		}
		return articles;
	}

	// Buys the cards with prisms (the retry that follows takes the price off the balance); without enough prisms the offer is refused.
	public void TryBuy()
	{
		if (GameTools.Player == null || GameTools.Player.HardCurrency < m_price)
		{
			if (DenyBuy != null)
				DenyBuy();
			return;
		}
		NetworkWrapper.Instance.Buy(GetMercsItemToBuy(), (state, node) =>
		{
			if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
			{
				if (DenyBuy != null)
					DenyBuy();
				return;
			}
			HidePopup();
			if (BuyValidate != null)
				BuyValidate();
		});
	}
}
