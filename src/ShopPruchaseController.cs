using System;
using UnityEngine;

// The purchase confirmation window ("ShopConfirmation"): a price in prisms, to confirm or deny; OnPurchaseDeny is called
// once a purchase is denied.
public class ShopPruchaseController : MonoBehaviour
{
	public static ShopPruchaseController Instance;

	public UILabel PriceLabel;
	public Action OnPurchaseDeny;

	Action m_confirm;
	Action m_deny;

	public void AskConfirmation(int price, Action confirm, Action deny)
	{
		Instance = this;
		m_confirm = confirm;
		m_deny = deny;
		PriceLabel.text = price.ToString();
		gameObject.SetActive(true);
		GenericTool.TweenScaleBump(gameObject, Vector3.one, 0.2f, 1.2f, 0.9f);
	}

	public void OnConfirm()
	{
		AudioController.Play("Gui_Shop_Buy");
		gameObject.SetActive(false);
		if (m_confirm != null)
			m_confirm();
	}

	public void OnDeny()
	{
		AudioController.Play("Gui_Click_Gen");
		if (m_deny != null)
			m_deny();
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
