/*
 * On close, re-enables the front UI and mercenary objects and lets the creation camera update
 * again.
 */
using UnityEngine;

public class MercenaryShopListener : ShopCurrencyPageListener
{
    public override void OnClose()
    {
        DisabledManager.Instance.EnabledObject("Root_Front");
        DisabledManager.Instance.EnabledObject("Mercs");
        CreationCameraUpdater.DisableCamera = false;
    }
}
