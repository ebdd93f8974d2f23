using SimpleJSON;
using UnityEngine;

// An article on a shop page: its name, what it gives and its price. A press buys it: a pack paid in real money is
// ordered from the shop server, paid through the store (Unibill), and the store's receipt validated by the shop server;
// an article paid in prisms (a booster) is paid by its order, and the order's rewards come onto the map as a booster to
// open; a refusal is shown to the player.
public class ShopArticle : MonoBehaviour
{
	public const string PurchaseRefused = "SHOP_PURCHASE_REFUSED";

	public UILabel NameLabel;
	public UILabel QuantityLabel;
	public UILabel PriceLabel;

	Booster m_booster;
	ShopRootUI m_shop;

	public void Show(Booster booster, ShopRootUI shop)
	{
		m_booster = booster;
		m_shop = shop;
		NameLabel.text = booster.ID;
		QuantityLabel.text = (booster.HardPurse > 0 ? booster.HardPurse : booster.CardsRarity.Count).ToString();
		PriceLabel.text = booster.IsRealCurency ? booster.CostRealID : booster.CostStrong.ToString();
	}

	public void OnClick()
	{
		AudioController.Play("Gui_Click_Gen");
		m_shop.ShowMessage(string.Empty);
		JSONClass item = new JSONClass();
		item.Add("id", new JSONData(m_booster.ArticleID));
		item.Add("quantity", new JSONData(1));
		JSONArray order = new JSONArray();
		order.Add(item);
		NetworkWrapper.Instance.CreateOrder(order, OrderCreated);
	}

	void OrderCreated(HttpServiceJSONCall.ConnectionState state, JSONNode node)
	{
		if (Refused(state))
			return;
		int orderID = node["order_id"].AsInt;
		if (!m_booster.IsRealCurency)
		{
			LevelCreation.Instance.ModifyPlayerHardMoney(-m_booster.CostStrong);
			m_shop.RefreshAccount();
			NetworkWrapper.Instance.GetOrderRewards(orderID, RewardsReceived);
			return;
		}
		UniBillManager.Purchase(m_booster.CostRealID,
			receipt => NetworkWrapper.Instance.MobileValidateOrder(receipt, orderID, UniBillManager.GetCurrency(), OrderValidated),
			() => m_shop.ShowMessage(PurchaseRefused));
	}

	void RewardsReceived(HttpServiceJSONCall.ConnectionState state, JSONNode node)
	{
		if (!Refused(state))
			GameObject.FindGameObjectWithTag("BoosterMacroManager").GetComponent<BoosterArea>().CreateBoosterFromRewardHander(node, m_booster.ArticleID);
	}

	void OrderValidated(HttpServiceJSONCall.ConnectionState state, JSONNode node)
	{
		if (Refused(state))
			return;
		GameTools.HasPaid = true;
		GameTools.Player.HardCurrency += m_booster.HardPurse;
		m_shop.RefreshAccount();
	}

	bool Refused(HttpServiceJSONCall.ConnectionState state)
	{
		if (state.Status != HttpServiceJSONCall.ConnectionStateStatus.Error)
			return false;
		state.CancelRetry = true;
		m_shop.ShowMessage(PurchaseRefused);
		return true;
	}
}
