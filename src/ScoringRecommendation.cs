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
	public ShopPruchaseController Confirmation;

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
			string key = string.Format("TACTILEWARS_{0}_{1}", item.ID, (int)part.Rarity + 1);
			if (!GameTools.Player.Collection.GetPartState(item.ID + "_" + part.ID) && ShopInfo.Instance.DictionaryCards.TryGetValue(key, out article))
				articles.Add(article);
		}
		return articles;
	}

	// Asks to confirm the purchase of the cards with prisms (the retry that follows takes the price off the balance);
	// without enough prisms, offers the shop's prisms instead.
	public void TryBuy()
	{
		if (GameTools.Player == null || GameTools.Player.HardCurrency < m_price)
		{
			GameObject popup = Instantiate(Resources.Load("Shop/OpenShopCurrencyPack")) as GameObject;
			popup.name = "OpenShopCurrencyPack";
			return;
		}
		HidePopup();
		Confirmation.OnPurchaseDeny = ShowPopup;
		Confirmation.AskConfirmation(m_price, Buy, DenyBuy);
	}

	// Once paid, the mercenary's missing cards join the collection, as the workshop's purchase puts its module's there.
	void Buy()
	{
		NetworkWrapper.Instance.Buy(GetMercsItemToBuy(), (state, node) =>
		{
			if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
			{
				if (DenyBuy != null)
					DenyBuy();
				return;
			}
			CollectionItem item = CollectionManager.GetCollectionItem(m_mercenary.Index);
			foreach (CollectionPart part in item.Parts.FindAll(p => !p.Unlocked))
			{
				GameTools.Player.Collection.UnlockSpecificCard(m_mercenary.Index, part.ID);
				GameTools.Player.Collection.CollectPart(item.ID, part.ID);
			}
			if (BuyValidate != null)
				BuyValidate();
		});
	}
}
