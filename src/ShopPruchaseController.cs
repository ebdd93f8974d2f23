using System;

// Store (real money) purchases in progress; OnPurchaseDeny is called when the player refuses one.
public class ShopPruchaseController
{
	static ShopPruchaseController s_instance;

	public Action OnPurchaseDeny;

	public static ShopPruchaseController Instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new ShopPruchaseController();
			return s_instance;
		}
	}
}
