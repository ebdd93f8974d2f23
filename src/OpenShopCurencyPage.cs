/*
 * On Start it either opens the shop on the hard-currency page at once, or shows the validation
 * popup and wires its buttons. Callers may set ValidateAction and RefuseAction; without them,
 * validate opens the shop and refuse destroys this object.
 */
using UnityEngine;

/// <summary>
/// "Not enough prisms": offers to open the shop on the hard currency page
/// </summary>
public class OpenShopCurencyPage : MonoBehaviour
{
    public ShopValidationWindow Popup;
    public bool ShowConfirmation = true;

    public System.Action ValidateAction;
    public System.Action RefuseAction;

    public void Initialise(int medals, int xp, GameStoreDatas storeData, bool showConfirmation)
    {
        // This must be called before Start runs, since Start reads the flag.
        ShowConfirmation = showConfirmation;
    }

    void Start()
    {
        if (!ShowConfirmation)
        {
            OpenShop();
            return;
        }
        Popup.gameObject.SetActive(true);
        Popup.ChangeText(string.Empty, "SCA2");
        Popup.SetMoneySprite(true);
        Popup.SetMoneyButton(false);
        Popup.Validate = OnValidate;
        Popup.Refuse = OnRefuse;
        Popup.Bump(true);
    }

    private void OnValidate()
    {
        if (ValidateAction != null)
            ValidateAction();
        else
            OpenShop();
    }

    private void OnRefuse()
    {
        if (RefuseAction != null)
            RefuseAction();
        else
            Destroy(gameObject);
    }

    private void OpenShop()
    {
        GameObject shopRoot = GameObject.Find("ShopRoot");
        if (shopRoot != null)
        {
            // This relies on a MenuDisableOtherTask on ShopRoot; the page is set before the open
            // is tried.
            OpenShopButton shopButton = shopRoot.GetComponent<MenuDisableOtherTask>().ShopButton;
            shopButton.PageToOpen = "TresorGridHardOnly";
            shopButton.TryOpenShop();
        }
        // This object is destroyed even if ShopRoot is missing or the shop refuses to open.
        Destroy(gameObject);
    }
}
