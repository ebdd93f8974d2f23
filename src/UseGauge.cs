/*
 * Spends the gameplay reserve when the control is pressed; releases are ignored.
 */
using UnityEngine;

public class UseGauge : MonoBehaviour
{
    public void OnPress(bool isPressed)
    {
        if (isPressed == false)
            return;

        ClassicGameplay.Instance.UseReserve();
    }
}
