using UnityEngine;

// Put on the shop root by a menu that opened the shop: told when the shop closes.
public abstract class ShopCurrencyPageListener : MonoBehaviour
{
	public abstract void OnClose();
}
