/*
 * ClickMedal turns off this object's collider so it stops receiving clicks, unless AllowDisable is
 * cleared.
 */
using UnityEngine;

public class MedalFakeArea : MonoBehaviour {

    public bool AllowDisable = true;

    void ClickMedal()
    {
        if (!AllowDisable)
            return;

        collider.enabled = false;
    }
}
