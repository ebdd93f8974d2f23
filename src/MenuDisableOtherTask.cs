using UnityEngine;

public class MenuDisableOtherTask : MonoBehaviour
{
    public static int PieceDrop;

    public OpenShopButton ShopButton;
}
