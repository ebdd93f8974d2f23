using UnityEngine;

public class OpenShopButton : MonoBehaviour
{
    public GameObject Shop;
    public string PageToOpen;

    /// <summary>
    /// Opens the shop on PageToOpen; false while the shop isn't loaded
    /// </summary>
    public bool TryOpenShop()
    {
        if (ShopInfo.Instance == null || !ShopInfo.Instance.IsReady || Shop == null)
            return false;

        Shop.SetActive(true);
        foreach (Transform page in Shop.transform)
        {
            page.gameObject.SetActive(page.name == PageToOpen);
        }
        return true;
    }
}
