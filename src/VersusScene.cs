/*
 * Shows the versus loading screen before a match. Awake picks a background, tints it with both
 * players' colors and fills each side's stats. Start plays a jingle, shows a random tip and starts
 * a coroutine that loads SceneToLoad after 1.5 seconds, while Update pulses the timer sprite.
 * UIRoot is kept alive across that level load.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class VersusScene : MonoBehaviour
{
    /// <summary>
    /// Index into TexturesName for the regular background.
    /// </summary>
    public static int VersusToLoad;

    public static string SceneToLoad = "Level_Easy_0";
    public UITexture LoadingScreen;
    public Camera CameraToResize;
    public Material VersusMaterial;
    public List<string> Tips;
    public UILabel TipsLabel;
    public string[] TexturesName;
    public string[] CustomTexturesName;
    public GameObject UIRoot;

    private Texture2D m_texture;
    private Texture2D m_textureMask;
    public UISprite SpriteTimer;

    public VersusPlayerInfos PlayerInfos;
    public VersusPlayerInfos OpponentInfos;

    void Awake()
    {
        // Clears the static instances left by earlier scenes before the match scene is loaded.
        LevelCreation.Instance = null;
        LevelCreation_Menu.Instance = null;
        LevelAttack.Instance = null;

        CameraFade.SetBlackScreen();
        CameraFade.ShowFade(CameraFade.AnimationType.UnFade);
        DontDestroyOnLoad(UIRoot);

        // The integer Range excludes its upper bound, so 0 comes up one time in four, and a random
        // custom background then replaces the indexed one.
        bool isCustomMap = UnityEngine.Random.Range(0, 4) == 0;
        string toLoad = isCustomMap ? CustomTexturesName[UnityEngine.Random.Range(0, CustomTexturesName.Length)] : TexturesName[VersusToLoad];
        
        m_texture = Resources.Load<Texture2D>(toLoad);
        // The mask has the same name under Mask/. The shader colors come from the current player
        // and from the EnemyColor preference.
        m_textureMask = Resources.Load<Texture2D>("Mask/" + toLoad);

        Color myColor = GameTools.Player.Color;
        Color theirColor = PlayerPrefsX.GetColor("EnemyColor");
        LoadingScreen.material.SetColor("_MyColor", myColor);
        LoadingScreen.material.SetColor("_TheirColor", theirColor);

        LoadingScreen.material.SetTexture("_MaskTex", m_textureMask);
        LoadingScreen.mainTexture = m_texture;

        LoadingScreen.gameObject.SetActive(true);
        // Each side's labels and sprites are filled only when that player object exists.
        if (GameTools.Player != null)
        {
            PlayerInfos.LabelLogin.text = GameTools.Player.Name;
            PlayerInfos.LabelLevel.text = "Level " + GameTools.Player.Level;
            PlayerInfos.LabelDamage.text = PlayerProgression.GetDamage(GameTools.Player.Level).ToString();
            PlayerInfos.LabelLife.text = PlayerProgression.GetLife(GameTools.Player.Level).ToString();

            foreach(UISprite sprite in PlayerInfos.SpriteTargetColors)
            {
                sprite.color = GameTools.Player.Color;
            }
        }
        if (LevelAttack.PlayerToAttack != null)
        {
            OpponentInfos.LabelLogin.text = LevelAttack.PlayerToAttack.Name;
            OpponentInfos.LabelLevel.text = "Level " + LevelAttack.PlayerToAttack.Level;
            OpponentInfos.LabelDamage.text = PlayerProgression.GetDamage(LevelAttack.PlayerToAttack.Level).ToString();
            OpponentInfos.LabelLife.text = PlayerProgression.GetLife(LevelAttack.PlayerToAttack.Level).ToString();
            foreach (UISprite sprite in OpponentInfos.SpriteTargetColors)
            {
                sprite.color = LevelAttack.PlayerToAttack.Color;
            }
        }
    }
    void Start()
    {
        AudioController.PlayFutur("Mus_Jingle_VS_Screen", 0.1f);
        StartCoroutine(NextScene());

        // Reseeds from real time after Awake has already drawn the background, so this seed
        // affects only the tip choice.
        UnityEngine.Random.seed = (int)(Time.realtimeSinceStartup * 10009f);
        TipsLabel.text = Tips[(int)(UnityEngine.Random.value * Tips.Count)];

        float aspect = (float)Screen.width / (float)Screen.height;

        // Screens that are not 4:3 get an orthographic size of 4:3 divided by the aspect: a 16:9
        // screen (1.778) gives 0.75.
        if (System.Math.Abs(aspect - 1.3333334f) > 0.001f)
        {
            CameraToResize.orthographicSize = 1.3333334f / aspect;
        }
    }

    IEnumerator NextScene()
    {
        yield return new WaitForSeconds(1.5f);
        ScenesManager.LastScene = "LevelAttack";
        AsyncOperation async = Application.LoadLevelAsync(SceneToLoad);
        yield return async;
    }

    float m_lastLoadingChange = 0f;
    int m_currentIndex = 0;
    void Update()
    {
        // Every 0.1 seconds of real time the index steps, with odd counts giving scale 1 and even
        // counts 1.5, so the sprite pulses five times a second.
        if (Time.realtimeSinceStartup - m_lastLoadingChange > 0.1f)
        {
            m_lastLoadingChange = Time.realtimeSinceStartup;
            m_currentIndex++;

            float newScale = m_currentIndex % 2 == 1 ? 1f : 1.5f;
            SpriteTimer.transform.localScale = Vector3.one * newScale;
        }
    }
}
