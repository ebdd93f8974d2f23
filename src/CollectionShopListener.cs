/*
 * When the shop page closes, leaves for the collection or the workshop if the booster area holds
 * no boosters, or otherwise re-enables FrontUI. In both cases the listener destroys itself.
 */
using UnityEngine;

public class CollectionShopListener : ShopCurrencyPageListener
{
    public bool ToCollection = true;
    public override void OnClose()
    {
        GameObject boosterAreaBTN = GameObject.FindGameObjectWithTag("BoosterMacroManager");
        if (boosterAreaBTN.GetComponent<BoosterArea>().BoosterCount() == 0)
        {
            // FakeTexture is forced fully opaque and enabled before the scene change starts.
            UITexture fakeTexture =  GameObject.Find("FakeTexture").GetComponent<UITexture>();
            fakeTexture.alpha = 1f;
            fakeTexture.enabled = true;
            // ToCollection defaults to true, so the workshop path is taken only when it is
            // cleared.
            if (ToCollection == true)
                LevelCreation.Instance.ShopToCollection();
            else
                LevelCreation.Instance.ShopToWorkshop();
            MonoBehaviour.Destroy(this);
        }
        else
        {
            MonoBehaviour.Destroy(this);
            DisabledManager.Instance.EnabledObject("FrontUI");

   
        }
    }
}
