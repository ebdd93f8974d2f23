using UnityEngine;

public class OpenShopButton : MonoBehaviour
{
    public ShopRootUI Shop;
    public string PageToOpen;

    /// <summary>
    /// Opens the shop on PageToOpen; false while the shop's catalogue isn't loaded
    /// </summary>
    public bool TryOpenShop()
    {
        if (ShopInfo.Instance == null || !ShopInfo.Instance.IsReady || Shop == null)
            return false;

        Shop.gameObject.SetActive(true);
        Shop.ShowPage(PageToOpen);
        return true;
    }

    // The front menu's shop button.
    public void OnClick()
    {
        AudioController.Play("Gui_Click_Gen");
        TryOpenShop();
    }
}
