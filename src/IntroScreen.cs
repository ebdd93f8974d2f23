/*
 * Marks the intro as done, turns off the gyroscope and, during Awake, loads LevelPlayed if it is
 * set or LevelToLoad otherwise.
 */
using UnityEngine;

public class IntroScreen : MonoBehaviour
{

    public string LevelToLoad = "scene_bg_2";
    public Texture2D Texture;

    /// <summary>
    /// Static, so it survives scene loads; null or empty falls back to LevelToLoad.
    /// </summary>
    public static string LevelPlayed;

    public static bool IntroDone = false;

    void Awake()
    {
        IntroDone = true;
        Input.gyro.enabled = false;
        FadeFinish();
    }

    void FadeFinish()
    {
        if (!string.IsNullOrEmpty(LevelPlayed))
        {
            Application.LoadLevel(LevelPlayed);
        }
        else
        {
            Application.LoadLevel(LevelToLoad);
        }
    }
}
