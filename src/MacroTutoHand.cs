/*
 * Keeps the tutorial hand's shadow and visual sprites at the same alpha, either set at once or
 * tweened together over the same duration.
 */
using UnityEngine;

public class MacroTutoHand : MonoBehaviour
{
    public UISprite Shadow;
    public UISprite Visual;

    public void SetAlpha(float value)
    {
        Shadow.alpha = value;
        Visual.alpha = value;
    }

    public void StartTweenAlpha(float value, float duration)
    {
        TweenAlpha.Begin(Shadow.gameObject, duration, value);
        TweenAlpha.Begin(Visual.gameObject, duration, value);
    }
}
