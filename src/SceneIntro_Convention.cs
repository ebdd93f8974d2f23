/*
 * Runs a fixed demo flow. On the first Update it builds the local player and an enemy from bundled
 * text resources, starts an attack and begins loading LevelAttack asynchronously with activation
 * held back. From then on, each Update only waits for a screen press to let the loaded scene
 * activate.
 */
using UnityEngine;

public class SceneIntro_Convention : MonoBehaviour
{
    AsyncOperation AsyncLoad;

    void Update()
    {
        if (AsyncLoad != null)
        {
            if (InputsManager.Instance.InputScreen0.OnDown)
            {
                AsyncLoad.allowSceneActivation = true;
            }
            return;
        }

        // Stored first, then overwritten below with GameTools.PlayerColor once the player has been
        // built.
        Color AllyColor = ColorTool.GetColorFromIndex(3);
        PlayerPrefsX.SetColor("PlayerColor", AllyColor);

        //TEST ALLIES
        {
            TextAsset ta = Resources.Load("FakePlayer/FakePlayerReceived") as TextAsset;
            string text = ta.text;
            GameTools.Player = new NetworkPlayer("Sergent-Orange", text);
            PlayerPrefsX.SetColor("PlayerColor", GameTools.PlayerColor);
        }

        {
            TextAsset ta = Resources.Load("FakePlayer/FakePlayerReceivedDef") as TextAsset;
            string text = ta.text;
            NetworkPlayer player = new NetworkPlayer("Captain-Pink", text);
            ExecuteAttack(player);
        }
    }

    void ExecuteAttack(NetworkPlayer player)
    {
        GameTools.EnemyColor = player.Color;


        Color allyColor = PlayerPrefsX.GetColor("PlayerColor");
        // When the two colors are too close, the enemy gets the RGB complement of the ally color;
        // for example, ally (0.2, 0.6, 1) gives enemy (0.8, 0.4, 0).
        bool DistanceOK = ColorDistanceComparer.IsColorDistanceValid(allyColor, GameTools.EnemyColor);
        if (!DistanceOK)
        {
            GameTools.EnemyColor = new Color(1.0f - allyColor.r, 1.0f - allyColor.g, 1.0f - allyColor.b, 1);
        }

        LevelAttack.PlayerToAttack = player;
        LevelAttack.StartNewAttack();
        PreloadNextLevel();
    }

    /// <summary>
    /// Loads at low priority, and allowSceneActivation stays false until Update sees a press.
    /// </summary>
    void PreloadNextLevel()
    {
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        AsyncLoad = Application.LoadLevelAsync("LevelAttack");
        AsyncLoad.priority = (int)ThreadPriority.Low;
        AsyncLoad.allowSceneActivation = false;
    }
}
