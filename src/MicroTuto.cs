/*
 * Before the tutorial starts, stores the neutral player color in prefs, sets enemy color index 3
 * and reports the start.
 */
using UnityEngine;

public class MicroTuto : MonoBehaviour
{
    void Awake()
    {
        GameTools.PlayerColor = ColorTool.NeutralColor;
        PlayerPrefsX.SetColor("PlayerColor", GameTools.PlayerColor);
        GameTools.EnemyColor = ColorTool.GetColorFromIndex(3);
        Analytics.Instance.TutoStarts();
    }
}
