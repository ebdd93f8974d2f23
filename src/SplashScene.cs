/*
 * Runs the splash sequence. Awake resets globals, pings the server, reconnects a saved player,
 * starts Facebook and, on Android builds, Google Play Games, then starts Animation. Animation asks
 * for the server status, fades in, and waits for ServerStatusChecked to leave Pending. On
 * maintenance it shows a message object and stops. Otherwise it loads the scene for the screen
 * ratio, activates it, waits for the intro's Preload flag and fades. Finally it destroys the
 * splash and its UI root, which survive scene loads until then.
 */
using System;
using UnityEngine;
using System.Collections;

public class SplashScene : MonoBehaviour
{
    public string Scene4_3;
    public string Scene16_9;
    public string Scene16_10;

    public GameObject UIRoot;

    public Camera SplashCamera;

    private AsyncOperation m_loading;

    bool m_pingOK = false;
    private enum ServerStatus { Pending, NoConnection, Ok, Maintenance };

    ServerStatus m_serverStatus = ServerStatus.Pending;

    private string m_message;

    public void Awake()
    {
        Time.timeScale = 1;

        Screen.sleepTimeout = SleepTimeout.NeverSleep; // On stop la mise en veille

        NetworkWrapper.Instance.Ping(new Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode>(PingReturn));

        GameTools.Player = null;
        LevelCreation.ShowFade = false;
        AdManager.Instance.InitializeAdProviders();
        
        // Both objects outlive the scene switch made by LoadScene and are destroyed at the end of
        // Animation.
        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(this.UIRoot);

        StartCoroutine(Animation());

        Debug.Log("CURRENT LOGIN : " + GameTools.GetPlayerPseudo());
        if (!string.IsNullOrEmpty(GameTools.GetPlayerPseudo()))
        {
            Debug.Log("Connect player");
            NetworkWrapper.Instance.ConnectPlayer(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash());
        }
        FacebookManager.Initialize();
        GPGAutoConnect();
    
		// Random.value is between 0 and 1 inclusive, so this gives 0 to 4, and 5 only when the
		// value is exactly 1.
		GlobalsVariables.DefeatCountConsecutif = (int) (UnityEngine.Random.value * 5.0f);
    }

    /// <summary>
    /// Conditional on UNITY_ANDROID: calls to this method are compiled out on other platforms.
    /// Unlike GPGAutoConnect, it ignores the manual-logout pref.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_ANDROID")]
    public void GPGConnect()
    {
        GPGManager.Initialize();
        GPGManager.OnLoginComplete += TWGooglePlayGamesSuccess.Initialize;
        GPGManager.Login();
    }

    [System.Diagnostics.Conditional("UNITY_ANDROID")]
    private static void GPGAutoConnect()
    {
        GPGManager.Initialize();
        
        // A missing key reads as 0, so auto-login runs unless the pref was set to 1.
        bool isManuallyLogout = PlayerPrefs.GetInt("GPGAutoLoginUnactivated") == 1;
        if (isManuallyLogout)
        {
            return;
        }
        GPGManager.OnLoginComplete += TWGooglePlayGamesSuccess.Initialize;
        GPGManager.Login();
    }

    void PingReturn(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node)
    {
        // Only success is recorded; an error leaves m_pingOK false.
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
        }
        else
            m_pingOK = true;
    }

    void ServerStatusChecked(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode status)
    {
        // NoConnection also ends the wait, and Animation then carries on loading as it would for
        // Ok.
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            m_serverStatus = ServerStatus.NoConnection;
            return;
        }
        
        // A status of 1 selects maintenance; a null node or any other status counts as Ok.
        if (status != null && status["status"].AsInt == 1)
        {
            m_serverStatus = ServerStatus.Maintenance;

            var description = status["description"];
            // The Lang pref is used if present, otherwise the shop language, lower-cased. If the
            // description has no entry for it, the en text is shown.
            var language = PlayerPrefs.HasKey("Lang") ? PlayerPrefs.GetString("Lang").ToLower() : GameTools.GetLangExtensionShop().ToLower();
            var key = description.ChildrenDict.ContainsKey(language) ? language : "en";

            m_message = description[key];

            return;
        }

        m_serverStatus = ServerStatus.Ok;
    }

    IEnumerator Animation()
    {
        NetworkWrapper.Instance.CheckServerStatus(new Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode>(ServerStatusChecked));

        CameraFade.StartAlphaFade(Color.black, true, 2f, 0);
        yield return new WaitForSeconds(2f);

        // Polls every 0.1 s after the 2 s fade-in. Without a status callback this never ends.
        while (m_serverStatus == ServerStatus.Pending)
            yield return new WaitForSeconds(0.1f);

        if (m_serverStatus == ServerStatus.Maintenance)
        {
            CameraFade.StartAlphaFade(Color.black, false, 0.5f);
            yield return new WaitForSeconds(0.5f);
            CameraFade.StartAlphaFade(Color.black, true, 0.5f);

            // The maintenance object is created at (-5000, 5000, 0) and given the message. The
            // coroutine ends here, so no scene is loaded.
            GameObject go = GameObjectExtension.Instantiate("ServerMaintenance", new Vector3(-5000, 5000, 0), Quaternion.identity);
            go.GetComponent<ServerMaintenance>().Init(m_message);

            yield break;
        }

        LoadScene();

        // Progress stops at 0.9 while activation is off, which means the scene data is ready.
        while (m_loading.progress < 0.9f)
        {
            yield return new WaitForSeconds(0.1f);
        }

        m_loading.allowSceneActivation = true;

        while (m_loading.progress < 1f)
        {
            yield return new WaitForSeconds(0.1f);
        }

        //animation d'intro ne peut pas encore stater tant que la première image n'est pas disponible
        GameObject introAnim = GameObject.Find("IntroAnimRoot");
        // Needs the loaded scene to contain an active IntroAnimRoot with a Code child holding
        // SceneIntro.
        SceneIntro intro = introAnim.transform.Find("Code").GetComponent<SceneIntro>();
        while (intro.Preload == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        //fade noir -> animation d'intro du code
        CameraFade.StartAlphaFade(Color.black, false, 1.0f);
        // Starts a 1 s fade to black, but after 0.6 s turns off the splash camera and begins a 0.1
        // s fade back in.
        yield return new WaitForSeconds(0.6f);
        SplashCamera.enabled = false;
        CameraFade.StartAlphaFade(Color.black, true, 0.1f);

        Destroy(UIRoot);
        Destroy(this.gameObject);
    }


    private void LoadScene()
    {
        //mamanger : Splash scene qui load Scene4_3 && Scene16_9 / Intro anim root qui contrôle la Splash et la currentScene
        string scene = Scene16_9;
       	// Defaults to Scene16_9: any ratio other than 4:3 or 16:10 loads that scene.
       	SCREEN_RATIO ratio = GameTools.GetScreenRation();

		if (ratio == SCREEN_RATIO.RATIO_4_3)
		{
			scene = Scene4_3;
		}

		if (ratio == SCREEN_RATIO.RATIO_16_10)
		{
			scene = Scene16_10;
		}
        if (ratio == SCREEN_RATIO.RATIO_16_9)
        {
            scene = Scene16_9;
		}

		// Held before activation so Animation can choose when to switch.
		m_loading = (AsyncOperation) Application.LoadLevelAsync(scene);
		m_loading.allowSceneActivation = false;
    }
}
