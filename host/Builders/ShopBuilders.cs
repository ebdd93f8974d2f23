using System.Collections.Generic;
using UnityEngine;

namespace TactileWarsHost.Builders
{
	// The shop window "ShopRoot" (ShopRootUI, MenuDisableOtherTask and its ShopButton) as the scenes hold it: on the
	// headquarters map, opened by the front menu's shop button; on the scoring screen, opened by its popups ("not
	// enough prisms", the key's offer). Its window holds the player's account, the message line, the close button and
	// the pages; the prisms page ("TresorGridHardOnly") lists the catalogue's prism packs, the map's boosters page
	// ("BoostersGrid", opened by the window's boosters button) its boosters. With the scoring's
	// confirmation of a retry with a mercenary ("ShopConfirmation") and the buttons that reach it and the video.
	public static class ShopBuilders
	{
		public const string CurrencyPage = "TresorGridHardOnly";
		public const string BoostersPage = "BoostersGrid";

		public static void Register()
		{
			Engine.RegisterPrefab("Resources/Shop/ShopArticle", () =>
			{
				ShopArticle article = new GameObject("ShopArticle").AddComponent<ShopArticle>();
				article.gameObject.AddComponent<BoxCollider>();
				article.NameLabel = AroundBuilders.Child<UILabel>(article.gameObject, "Name");
				article.QuantityLabel = AroundBuilders.Child<UILabel>(article.gameObject, "Quantity");
				article.PriceLabel = AroundBuilders.Child<UILabel>(article.gameObject, "Price");
				return article.gameObject;
			});
		}

		// The map's shop: while it shows, the front menu and the mercenary bar are hidden; they come back when it closes
		// (MercenaryShopListener), and a booster bought waits (LevelCreationSubMenus). Its prisms page also offers a video
		// that gives gold.
		public static GameObject CreationMap(GameObject map, GameObject front)
		{
			ShopRootUI shop = Shop(map);
			shop.gameObject.AddComponent<MercenaryShopListener>();
			MenuDisableOtherTask tasks = shop.GetComponent<MenuDisableOtherTask>();
			tasks.OtherTasks = new List<string> { "Root_Front", "Mercs" };
			tasks.ShopButton = Opener(AroundBuilders.Child(front, "ShopButton"), shop);
			tasks.ShopButton.gameObject.AddComponent<BoxCollider>();
			shop.Window.AddComponent<LevelCreationSubMenus>();
			Page(shop, BoostersPage, ShopCategory.Booster);
			OpenShopButton boosters = Opener(AroundBuilders.Child(shop.Window, "BoostersButton"), shop);
			boosters.PageToOpen = BoostersPage;
			boosters.gameObject.AddComponent<BoxCollider>();

			GameObject page = shop.Pages.Find(CurrencyPage).gameObject;
			GameObject button = AroundBuilders.Child(page, "VideoButton");
			button.AddComponent<BoxCollider>();
			button.AddComponent<UIButton>();
			VunglePlayVideo video = button.AddComponent<VunglePlayVideo>();
			video.ShopRoot = shop;
			video.OosRoot = AroundBuilders.Child(page, "VideoOutOfStock");
			video.SoftCurrLabel = shop.SoftCurrencyLabel;
			video.HardCurrencyLabel = shop.HardCurrencyLabel;
			video.MoneyAmoung = new Vector2(10f, 30f);
			FlowBuilders.Message(button, button, "ClickEvent");
			return shop.gameObject;
		}

		// The scoring's shop, the recommendation's retry with its mercenary and the confirmation of its purchase, the video.
		public static void Scoring(GameObject root, ScoringLevel scoring)
		{
			ShopRootUI shop = Shop(root);
			shop.GetComponent<MenuDisableOtherTask>().ShopButton = Opener(shop.gameObject, shop);

			scoring.RetryMercsButton.transform.parent = scoring.Recommendation.transform;
			FlowBuilders.Message(scoring.RetryMercsButton, scoring.gameObject, "RetryWithMercs");
			ShopPruchaseController confirmation = AroundBuilders.Child<ShopPruchaseController>(root, "ShopConfirmation");
			confirmation.PriceLabel = AroundBuilders.Child<UILabel>(confirmation.gameObject, "Price");
			FlowBuilders.Message(AroundBuilders.Child(confirmation.gameObject, "ConfirmButton"), confirmation.gameObject, "OnConfirm");
			FlowBuilders.Message(AroundBuilders.Child(confirmation.gameObject, "DenyButton"), confirmation.gameObject, "OnDeny");
			confirmation.gameObject.SetActive(false);
			scoring.Recommendation.Confirmation = confirmation;

			FlowBuilders.Message(scoring.VideoAdButton.gameObject, scoring.gameObject, "OnVideoAd");
		}

		static OpenShopButton Opener(GameObject go, ShopRootUI shop)
		{
			OpenShopButton button = go.AddComponent<OpenShopButton>();
			button.Shop = shop;
			button.PageToOpen = CurrencyPage;
			return button;
		}

		static ShopRootUI Shop(GameObject parent)
		{
			ShopRootUI shop = AroundBuilders.Child<ShopRootUI>(parent, "ShopRoot");
			shop.gameObject.AddComponent<MenuDisableOtherTask>();
			shop.Window = AroundBuilders.Child(shop.gameObject, "Window", false);
			GameObject account = AroundBuilders.Child(shop.Window, "Account");
			shop.SoftCurrencyLabel = Account(account, "Weak");
			shop.HardCurrencyLabel = Account(account, "Strong");
			shop.MessageLabel = AroundBuilders.Child<UILabel>(shop.Window, "Message");
			FlowBuilders.Message(AroundBuilders.Child(shop.Window, "CloseButton"), shop.gameObject, "Close");
			shop.Pages = AroundBuilders.Child(shop.Window, "Pages").transform;

			Page(shop, CurrencyPage, ShopCategory.Tresor).HardCurrencyOnly = true;
			return shop;
		}

		// A page of the shop's window: its category's articles, one ShopArticle each in its grid.
		static ShopGridPage Page(ShopRootUI shop, string name, ShopCategory category)
		{
			ShopGridPage page = AroundBuilders.Child<ShopGridPage>(shop.Pages.gameObject, name);
			page.Category = category;
			page.Shop = shop;
			page.Grid = AroundBuilders.Child<UIGrid>(page.gameObject, "Grid");
			page.ArticlePrefab = (GameObject)Resources.Load("Shop/ShopArticle");
			page.gameObject.SetActive(false);
			return page;
		}

		// A balance of the account ("Weak": gold, "Strong": prisms): its count, its title and the light that flashes as it rises.
		static UILabel Account(GameObject parent, string kind)
		{
			GameObject go = AroundBuilders.Child(parent, kind);
			UILabel count = AroundBuilders.Child<UILabel>(go, "Count");
			count.LocalisationAvailable = false;
			AroundBuilders.Child(go, kind + "Title");
			AroundBuilders.Child<TweenScale>(go, kind + "Light").enabled = false;
			go.transform.Find(kind + "Light").gameObject.SetActive(false);
			return count;
		}
	}
}
