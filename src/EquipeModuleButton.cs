/*
 * Drives the buy-or-equip button of the boss workshop for the module selected in the inventory.
 * SetCurrentSelector and SetEditedSlot feed CurrentInfo and EditedSlot, and NeedRefresh decides
 * whether anything is left to buy. A click checks hard currency, then either opens the currency
 * shop popup or shows a confirmation window. On acceptance, the shop ids for every locked part and
 * for the chosen upgrade are sent in one Buy request. BuyReceived then charges the price, unlocks
 * the parts, full item and upgrade, and refreshes the workshop. In tutorial mode the whole
 * purchase runs locally for free.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class EquipeModuleButton : MonoBehaviour
{
    #region PublicAttributes

    public SpriteSwapper Preview;
    public UISprite SelectionWindow;
    public ShopValidationWindow ValidationWindowPrefab;
    public BossWorkShopRoot Workshop;
    public GameObject EquipText;
    public GameObject PriceRoot;
    public UILabel PriceLabel;

    #endregion

    #region Members

    [HideInInspector]
    [System.NonSerialized]
    public ModuleSlot EditedSlot;

    [HideInInspector]
    [System.NonSerialized]
    public EquipedModuleInfo CurrentInfo;

    [HideInInspector]
    [System.NonSerialized]
    public ModuleSelector CurrentSelector;

    /// <summary>
    /// True when the current module or its chosen upgrade is not owned yet; when false, a click
    /// only plays a sound.
    /// </summary>
    private bool m_needBuy;

    private ShopValidationWindow m_validationWindow;
    /// <summary>
    /// Tutorial mode makes GetPrice return 0 and lets OnClic skip the server and the confirmation
    /// window.
    /// </summary>
    private bool m_tutoMode;
    #endregion

    #region Public API

    /// <summary>
    /// Calls NeedRefresh, so CurrentInfo must already be set.
    /// </summary>
    public void setTutoState(bool enable)
    {
        m_tutoMode = enable;
        NeedRefresh();
    }

    public void Clear()
    {
        CurrentInfo = null;
        CurrentSelector = null;
        EditedSlot = null;
    }

    public void OnClic()
    {
        if (m_tutoMode)
        {
            TutoMacroManager.WaitPlayerInput = false;
            AudioController.Play("Gui_Shop_Buy");
            // A fresh ConnectionState and no JSON are passed so the unlock steps in BuyReceived
            // run without a Buy request; because GetPrice is 0 here, the money change is 0.
            BuyReceived(new HttpServiceJSONCall.ConnectionState(), null);
            return;
        }

        AudioController.Play("Gui_Click_Gen");

        if (m_needBuy)
        {
            // The button stays disabled while a purchase is pending. DenyBuy, DestroyShopPopup,
            // OnShopCall, a failed check in OnBuyAll or BuyReceived turns it back on.
            GetComponent<UIButton>().enabled = false;
            if(CheckMoneyAmong())
                CallForConfirmation();
        }
    }

    /// <summary>
    /// Compares hard currency with GetPrice. For example, a price of 120 with 100 in hand opens the
    /// shop popup and returns false, while 120 in hand returns true.
    /// </summary>
    private bool CheckMoneyAmong()
    {
        int price = GetPrice();

        if (GameTools.Player.HardCurrency < price)
        {
            OpenShopPopup();
            return false;
        }

        return true;
    }

    private void OpenShopPopup()
    {
        // The popup is named so DestroyShopPopup can find it again with GameObject.Find; Refuse
        // closes it and Validate leads to the shop.
        GameObject popupFather = Instantiate(Resources.Load("Shop/OpenShopCurrencyPack")) as GameObject;
        popupFather.name = "OpenShopCurrencyPack";

        popupFather.GetComponent<OpenShopCurencyPage>().Initialise(0, 0, null, true);
        popupFather.GetComponent<OpenShopCurencyPage>().RefuseAction = DestroyShopPopup;
        popupFather.GetComponent<OpenShopCurencyPage>().ValidateAction = OnShopCall;
    }

    public void DestroyShopPopup()
    {
        GetComponent<UIButton>().enabled = true;
        Destroy(GameObject.Find("Popup"));
        Destroy(GameObject.Find("OpenShopCurrencyPack"));
    }

    public void OnShopCall()
    {
        GetComponent<UIButton>().enabled = true;

        // DestroyShopPopup also re-enables the button, so both paths leave it usable.
        DestroyShopPopup();

        LevelCreation.Instance.OnHideFrontMenu();
        LevelCreation.Instance.CollectionToShop();
        // The coroutine is hosted on LevelCreation.Instance, not on this component, so it keeps
        // running if this object is deactivated during the screen switch.
        LevelCreation.Instance.StartCoroutine(ShopCallCoroutine());
    }

    IEnumerator ShopCallCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
        // ShopRoot is looked up by name only after a 0.1 s wait; GameObject.Find returns only
        // active objects.
        GameObject shopRoot = GameObject.Find("ShopRoot");

        OpenShopButton shopButton = shopRoot.GetComponent<MenuDisableOtherTask>().ShopButton;
        shopButton.PageToOpen = "TresorGridHardOnly";

        bool ShopOpenSucces = shopButton.TryOpenShop();

        // If the shop cannot open, the view goes back to the collection and no listener or fade is
        // started.
        if (!ShopOpenSucces)
        {
            LevelCreation.Instance.ShopToCollection();
            yield break;
        }

        // The listener added to ShopRoot has ToCollection set to false before the fade begins.
        CollectionShopListener listener = shopRoot.AddComponent<CollectionShopListener>();
        listener.ToCollection = false;

        DisabledManager.Instance.StartCoroutine(GenericTool.FadeAndFakeScreenOutEnumerator());
    }

    private void CallForConfirmation()
    {
        // The window is created once and reused; every call resets its text key, price label and
        // callbacks.
        if (m_validationWindow == null)
        {
            m_validationWindow = Instantiate(ValidationWindowPrefab) as ShopValidationWindow;
        }

        m_validationWindow.gameObject.SetActive(true);
        m_validationWindow.ChangeText(string.Empty, "SCA1");

        m_validationWindow.SetMoneySprite(false);
        m_validationWindow.SetMoneyButton(true);
        m_validationWindow.SetMoneyLabel(GetPrice().ToString());
        m_validationWindow.Validate = AcceptBuy;
        m_validationWindow.Refuse = DenyBuy;

        m_validationWindow.Bump(true);
    }

    private void AcceptBuy()
    {
        OnBuyAll();
        m_validationWindow.gameObject.SetActive(false);
    }

    private void DenyBuy()
    {
        GetComponent<UIButton>().enabled = true;
        m_validationWindow.gameObject.SetActive(false);
    }

    public void OnBuyAll()
    {
        // Money is checked again when the purchase is accepted; on a shortfall the shop popup
        // opens and the button is re-enabled.
        if(!CheckMoneyAmong())
        {
            GetComponent<UIButton>().enabled = true;
            return;
        }
        List<int> refList = new List<int>();

        CollectionItem item = CollectionManager.GetCollectionItem(CurrentInfo.Info.ID);
        for (int i = 0; i < item.Parts.Count; i++)
        {
            if (!GameTools.Player.Collection.GetPartState(item.ID + "_" + item.Parts[i].ID))
            {
                // Each part that GetPartState reports as not owned adds the shop id for its tag.
                // For example, item "7" with a part whose rarity value is 2 gives
                // "TACTILEWARS_7_3". The tag must be a key of DictionaryCards, or the indexer
                // throws.
                string tmpTag = string.Format("TACTILEWARS_{0}_{1}", item.ID, (int)item.Parts[i].Rarity + 1);
                refList.Add(ShopInfo.Instance.DictionaryCards[tmpTag]);

            }
        }

        // The upgrade id is appended after the part ids, and only for a non-Basic upgrade.
        int upgradeId = GetItemUpgrade(item);
        if (upgradeId != -1)
            refList.Add(upgradeId);

        NetworkWrapper.Instance.Buy(refList, BuyReceived);
    }

    /// <summary>
    /// Returns -1 for Basic. Otherwise it builds a tag such as "TACTILEWARS_UPGRADE_7_2" for item 7
    /// with upgrade value 2 and reads its shop id.
    /// </summary>
    private int GetItemUpgrade(CollectionItem item)
    {
        if (CurrentInfo.Upgrade == BossMonoBehavior.BossPartCannonType.Basic)
            return -1;

        string tmpTag = string.Format("TACTILEWARS_UPGRADE_{0}_{1}", item.ID, (int)CurrentInfo.Upgrade);
        int upgradeId = ShopInfo.Instance.DictionaryCards[tmpTag];
        
        return upgradeId;
    }

    private void BuyReceived(HttpServiceJSONCall.ConnectionState connectionState, JSONNode jsonNode)
    {
        // The button is re-enabled before the status is read, so it is usable again after both
        // failure and success.
        GetComponent<UIButton>().enabled = true;

        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            // On error, retries are cancelled and nothing is unlocked or charged; the reason is
            // compared including its JSON quotes.
            connectionState.CancelRetry = true;
            string reason = jsonNode["reason"].ToString();
            if (reason == "\"PAIDFAILED\"")
            {
                Logger.LogError(" ! PAIDFAILED !");
            }

            return;
        }

        // This must run before the parts below are unlocked, because GetPrice adds the price of
        // locked parts only; after unlocking it would return a smaller sum.
        LevelCreation.Instance.ModifyPlayerHardMoney(-GetPrice());

        CollectionItem item = CollectionManager.GetCollectionItem(CurrentInfo.Info.ID);
        {
            // Every part whose Unlocked is false is unlocked as a card, collected, and has
            // JustUnlocked cleared.
            foreach (CollectionPart part in item.Parts)
            {
                if (!part.Unlocked)
                {
                    GameTools.Player.Collection.UnlockSpecificCard(int.Parse(item.ID), part.ID);
                    GameTools.Player.Collection.CollectPart(item.ID, part.ID);
                    part.JustUnlocked = false;
                }
            }
        }

        // AP037 is counted only outside the tutorial and only if the item still reports locked
        // cards at this point, which is before UnlockFullItem.
        if (!m_tutoMode && GameTools.Player.Collection.GetLockedCardCount(item) > 0)
        {
            SuccesManager.Instance.AddVarData("AP037",1);
        }

        GameTools.Player.Collection.UnlockFullItem(item);
        // The chosen upgrade is recorded on the info before the workshop unlocks it. NeedRefresh
        // then hides the button once nothing is left to buy.
        CurrentInfo.AddUpgrade((int)CurrentInfo.Upgrade);
        if (CurrentInfo.Upgrade != BossMonoBehavior.BossPartCannonType.Basic && GameTools.Player.BossTutoStep > 4)
        {
            SuccesManager.Instance.AddVarData("AP040", 1);
        }
        Workshop.UnlockModule(CurrentInfo, (int)CurrentInfo.Upgrade);
        NeedRefresh();

    }

    /// <summary>
    /// Returns 0 in tutorial mode and 999 when there is no player. Otherwise it sums the prices of
    /// the locked parts and adds the upgrade price if its tag is listed. For example, locked parts
    /// at 50 and 30 plus an upgrade priced 100 give 180; an unlisted upgrade tag adds 0.
    /// </summary>
    private int GetPrice()
    {

        if (m_tutoMode)
            return 0;

        if (GameTools.Player == null)
            return 999;

        CollectionItem item = CollectionManager.GetCollectionItem(CurrentInfo.Info.ID);
        int CumulatedPrice = 0;

        for (int i = 0; i < item.Parts.Count; i++)
        {
            if (!GameTools.Player.Collection.GetPartState(item.ID + "_" + item.Parts[i].ID))
            {
                CumulatedPrice+=CollectionBoard.GetPartPrice(item.Parts[i]);
            }
        }

        if (CurrentInfo.Upgrade != BossMonoBehavior.BossPartCannonType.Basic)
        {
            string tmpTag = string.Format("TACTILEWARS_UPGRADE_{0}_{1}", item.ID, (int)CurrentInfo.Upgrade);
            int upgradePrice = 0;
            if (ShopInfo.Instance.DictionaryCardPrice.TryGetValue(tmpTag, out upgradePrice))
            {
                CumulatedPrice += upgradePrice;
            }
        }

        return CumulatedPrice;
    }

    public void SetEditedSlot(ModuleSlot moduleSlot)
    {
        if (EditedSlot != null)
        {
            // The outline of the previously edited slot is cleared before the new slot is taken.
            EditedSlot.Outlined = false;
        }

        // The button and the preview are shown only when the slot holds a module.
        gameObject.SetActive(moduleSlot.GetInfo() != null);
        Preview.gameObject.SetActive(moduleSlot.GetInfo() != null);

        EditedSlot = moduleSlot;
        if (moduleSlot.HasInfo())
        {
            SelectionWindow.spriteName = moduleSlot.GetInfo().GetSpriteName(BossMonoBehavior.BossPartCannonType.Basic);
        }
    }

    /// <summary>
    /// The selector must have been initialised with a ModuleInfo, since CurrentInfo is read right
    /// after it is taken.
    /// </summary>
    public void SetCurrentSelector(ModuleSelector selector)
    {
        if (CurrentSelector != null)
        {
            CurrentSelector.Outline.SetActive(false);
        }
        CurrentSelector = selector;
        CurrentInfo = selector.GetEquipedInfo();
        RefreshPreview();

        SelectionWindow.spriteName = CurrentInfo.GetSpriteName(BossMonoBehavior.BossPartCannonType.Basic);
        if(EditedSlot != null)
        {
            // The selected module is written into the slot being edited, if there is one, before
            // the boss is rebuilt.
            EditedSlot.SetModule(CurrentInfo);
        }
        Workshop.RebuildBoss(CurrentInfo, CurrentInfo.Upgrade);
        NeedRefresh();
    }

    private void RefreshPreview()
    {
        Preview.Reset();
        Preview.Sprites = CurrentInfo.GetPreviewTextures(CurrentInfo.Upgrade);
    }

    public void NeedRefresh()
    {
        // test is the upgrade value minus one. When it is 0 or more, it indexes the ownership
        // array; for example, upgrade value 2 reads index 1. Otherwise the module itself is
        // checked, and a negative UpgradeField marks it as not owned.
        int test = ((int)CurrentInfo.Upgrade -1);
        if (test >= 0)
        {
            m_needBuy = !CurrentInfo.Info.GetUpgradeArray()[test];
            // The whole button hides itself when there is nothing to buy.
            gameObject.SetActive(m_needBuy);
            PriceRoot.SetActive(m_needBuy);
            Preview.gameObject.SetActive(true);

            PriceLabel.text = GetPrice().ToString();
        }
        else
        {
            m_needBuy = (CurrentInfo.Info.UpgradeField < 0);
            gameObject.SetActive(m_needBuy);
            PriceRoot.SetActive(m_needBuy);
            Preview.gameObject.SetActive(true);
            PriceLabel.text = GetPrice().ToString();
        }
    }

    /// <summary>
    /// Rebuilds the boss with the chosen upgrade before refreshing the button and the preview, so
    /// they read the new state.
    /// </summary>
    public void OnUpgradeChange(BossMonoBehavior.BossPartCannonType upgrade)
    {
        Workshop.RebuildBoss(CurrentInfo, upgrade);
        NeedRefresh();
        RefreshPreview();
    }
    #endregion
}
