/*
 * Runs the title screen. Awake decides from the saved pseudo and hash whether the player counts as
 * logged in. On the first Update, a logged-in player starts preloading CreationMap through
 * sceneLoader; anyone else starts an attack against a bundled fake player, with Video as the next
 * level. InitiliseModifierCoroutine waits for the texture modifier, removes the RootVersus loader,
 * shows the UI and marks the animation ended. Update then waits for StartClicked before leaving
 * through ChangeScene or LoadTuto. Facebook and GPG login events are subscribed in Awake and
 * removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneIntro : MonoBehaviour
{
    public SceneManager sceneLoader;

    public GameObject UIRoot;

    public List<GameObject> LoadingWheels;

    public GameObject LoadingRoot;
    public GameObject ToolTips;
    public GameObject ToolTipTimer;

    public GameObject TextureModifier;

    public GameObject ButtonFacebook;
    public GameObject ButtonFacebookLoggedIn;

    public UIButton ButtonGPGLoggedIn;

    private float m_lastLoadingChange;
    private int m_currentIndex = 0;

    private float m_lastLoadingText;
    private int m_currentIndexText = 0;

    /// <summary>
    /// Label texts picked at random by ToolTipsCoroutine.
    /// </summary>
    List<string> Tips = new List<string>() { "Tip_14", "Tip_15", "Tip_16" };

    UILabel m_toolTipsText;
    bool m_startClicked = false;
    /// <summary>
    /// m_preloaded means the preload was started, which happens once; m_preloadFinished means the
    /// texture modifier is done.
    /// </summary>
    bool m_preloaded = false;
    bool m_preloadFinished = false;

    bool m_notLoggedVersion = false;

    public bool Preload
    {
        get
        {
            return m_preloadFinished;
        }
    }
    /// <summary>
    /// Replaced by Video in Awake when the player is not logged in.
    /// </summary>
    string m_nextLevelToLoad = "CreationMap";

    void Awake()
    {
        m_toolTipsText = ToolTips.GetComponentInChildren<UILabel>();
        ToolTips.SetActive(false);
        SkinMacroBuilder.Reversed = false;
        m_notLoggedVersion = false;

        // Must run before the branch below, which reads the flag it sets.
        VerifyLoggedPlayer();

		if (m_notLoggedVersion)
        {
			m_nextLevelToLoad = "Video";
            NetworkWrapper.Instance.PreCreatePlayer();
        }

        // Cleared here and set back to true just before leaving the scene in ChangeScene or
        // LoadTuto.
        SceneManager.ForcedAwake = false;
        FacebookManager.OnLoginComplete += FacebookManager_OnLoginComplete;
        GPGManager.OnLoginComplete += OnGPGLoggedin;
        // If authentication already happened, the event may have fired before this subscription,
        // so the handler runs directly.
        if (GPGManager.Authenticated)
        {
            OnGPGLoggedin();
        }
    }

    /// <summary>
    /// Counts the player as not logged in when the pseudo or hash is null or empty, or the hash is
    /// the text "null"; the value printed is m_notLoggedVersion.
    /// </summary>
    void VerifyLoggedPlayer()
    {
        m_notLoggedVersion = false;

        //Verify if player has data
        m_notLoggedVersion |= string.IsNullOrEmpty(GameTools.GetPlayerPseudo())
            || string.IsNullOrEmpty(GameTools.GetPlayerHash())
            || GameTools.GetPlayerHash() == "null";

        Debug.Log("LOGGED version : " + m_notLoggedVersion);
    }

    void OnGPGLoggedin()
    {
        StartCoroutine(DisableGPGButton());
    }

    /// <summary>
    /// Waits one second before disabling the button component.
    /// </summary>
    IEnumerator DisableGPGButton()
    {
        yield return new WaitForSeconds(1f);
        ButtonGPGLoggedIn.enabled = false;
    }

    void SetGPGPhoto()
    {
        if (ButtonGPGLoggedIn == null)
        {
            return;
        }

        ButtonGPGLoggedIn.GetComponent<UITexture>().mainTexture = GPGManager.GetPortrait();
    }

    void FacebookManager_OnLoginComplete()
    {
        if (FB.IsLoggedIn)
            StartCoroutine(SetFacebookPhoto());
    }

    /// <summary>
    /// The first frame starts the preload. Later frames wait until the UI animation has ended and
    /// the player has pressed Start with the preload finished, and then leave the scene exactly
    /// once.
    /// </summary>
    void Update()
    {
        if (m_changeSceneStarted)
        { return; }

        if (m_preloaded)
        {
            if (!m_animationEnded)
                return;

            if (m_startClicked && m_preloadFinished)
            {
                // Set before the coroutine starts so later frames return at the top instead of
                // starting it again.
                m_changeSceneStarted = true;

                AudioController.Play("Mus_Jingle_MenuOut_Title_Start");

                if (m_notLoggedVersion)
                {
                    StartCoroutine(LoadTuto());
                }
                else
                {
                    StartCoroutine(ChangeScene());
                }
            }
        }
        else
        {
            if (!m_notLoggedVersion)
            {
                sceneLoader.LoadScene(m_nextLevelToLoad, StartAnimationCallback);
            }
            else
            {
                // This path calls StartAnimationCallback directly through ExecuteAttack instead of
                // waiting on sceneLoader; the Video level itself is loaded later by LoadTuto.
                TextAsset ta = Resources.Load("FakePlayer/FakePlayerReceivedDef") as TextAsset;
                string text = ta.text;
                NetworkPlayer player = new NetworkPlayer("Captain-Pink", text);

                GameTools.EnemyColor = player.Color;

                ExecuteAttack(player);
            }
            m_preloaded = true;
        }

        // Reached only on frames that did not return early above.
        LevelCreation.CheckApplicationQuit();
    }

	bool m_changeSceneStarted = false;
	bool m_animationEnded = false;

	/// <summary>
	/// Hides the start button, then frees unused assets and forces a garbage collection before
	/// activating the preloaded scene.
	/// </summary>
	IEnumerator ChangeScene()
	{
		yield return StartCoroutine(DisableAnimation());
		yield return new WaitForSeconds(1.0f);

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        SceneManager.ForcedAwake = true;
		Analytics.Instance.StartLoadingScreen(Analytics.LoadingScreenType.StartToCreation);
		sceneLoader.ActiveLoadedScene(m_nextLevelToLoad);
	}

	/// <summary>
	/// The Animator is turned off so the tweens below control the start button. The button fades
	/// out over 0.15 seconds after a 0.15 second delay and bounces. With text, the tooltip panel
	/// slides up into place with an overshoot curve and cycling tips start. The start button is
	/// deactivated after about 0.7 seconds with text or 0.3 seconds without.
	/// </summary>
	IEnumerator DisableAnimation(bool showText = true)
	{
		UIRoot.GetComponent<Animator>().enabled=false;
		
		GameObject startButton = UIRoot.transform.Find("Start").gameObject;
		Vector3 expectedPosition = ToolTips.transform.localPosition;
		Vector3 originalPosition = new Vector3(expectedPosition.x, expectedPosition.y - 100, 0);
		
		TweenAlpha alpha = TweenAlpha.Begin(startButton, 0.15f, 0);
		alpha.ignoreTimeScale = false;
		alpha.delay = 0.15f;
		Analytics.Instance.ClickStart();
		GenericTool.TweenBumpBounce(startButton, 0.15f, 1f, 0.9f, false);
		if (showText)
		{
			yield return new WaitForSeconds(0.1f);
			
			ToolTips.SetActive(true);
			ToolTips.transform.localPosition = originalPosition;
			TweenPosition tweener = TweenPosition.Begin(ToolTips, 0.3f, expectedPosition);
			tweener.ignoreTimeScale = false;
			tweener.from = originalPosition;
			tweener.animationCurve.AddKey(.6f, 1.25f);
			tweener.animationCurve.AddKey(.9f, .9f);
			StartCoroutine(ToolTipsCoroutine());
			yield return new WaitForSeconds(0.3f);
		}
		yield return new WaitForSeconds(0.3f);
		
		startButton.SetActive(false);
	}
	
	/// <summary>
	/// Never ends on its own; it stops only when Unity stops or destroys it. The timer icon
	/// alternates between scale 1 and 1.5 every 0.1 seconds, and the tip changes every 1.5 seconds.
	/// For example, a random value of 0.5 picks index 1.
	/// </summary>
	IEnumerator ToolTipsCoroutine()
	{
		while (true)
		{
			
			if (Time.realtimeSinceStartup - m_lastLoadingChange > 0.1f)
			{
				m_lastLoadingChange = Time.realtimeSinceStartup;
				
				m_currentIndex++;
				
				float size = m_currentIndex % 2 == 1 ? 1f : 1.5f;
				
				ToolTipTimer.transform.localScale = Vector3.one * size;
			}
			
			if (Time.realtimeSinceStartup - m_lastLoadingText > 1.5f)
			{
				m_lastLoadingText = Time.realtimeSinceStartup;
				
				m_currentIndexText ++;
				
				m_toolTipsText.text = Tips[(int)(Random.value * Tips.Count)];
			}
			
			yield return new WaitForSeconds(0.1f);
		}
		
	}

	/// <summary>
	/// Skips the tooltip text, fades to black over 0.5 seconds, waits two seconds, hides the UI and
	/// loads the next level synchronously.
	/// </summary>
	IEnumerator LoadTuto()
	{
		yield return StartCoroutine(DisableAnimation(false));
		
		SceneManager.ForcedAwake = true;
		CameraFade.StartAlphaFade(Color.black, false, 0.5f, 0, null);

		yield return new WaitForSeconds(2.0f);

         UIRoot.SetActive(false);

        Application.LoadLevel(m_nextLevelToLoad);
	}

	void StartAnimationCallback()
	{
		StartCoroutine(InitiliseModifierCoroutine());
	}

    /// <summary>
    /// Polls every 0.1 seconds until the texture modifier reports it is done.
    /// </summary>
    public IEnumerator InitiliseModifierCoroutine()
    {
        TextureModifier.SetActive(true);
		while(!TexturesModifier.IsDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		GameObject loading = GameObject.Find("RootVersus");
		if(loading != null)
			Destroy(loading);
		

		// Set before the UI is shown, so a Start press counts as soon as m_animationEnded becomes
		// true.
		m_preloadFinished = true;

		if (FB.IsLoggedIn)
		 yield return StartCoroutine(SetFacebookPhoto());

		yield return new WaitForSeconds(0.7f);
		
		UIRoot.SetActive(true);
		StartCoroutine(PlaySound());
		
		yield return new WaitForSeconds(1.0f);

        m_animationEnded = true;
	}

    /// <summary>
    /// Swaps to the logged-in button, downloads the user's profile picture and copies it into a new
    /// ARGB32 texture; the button is checked again after the download because the scene may have
    /// been torn down meanwhile.
    /// </summary>
    IEnumerator SetFacebookPhoto()
    {
        if (ButtonFacebookLoggedIn == null)
        {
            yield break;
        }
        ButtonFacebookLoggedIn.SetActive(true);
        ButtonFacebook.SetActive(false);
        using (WWW url = new WWW("https://graph.facebook.com/" + FB.UserId + "/picture?type=large"))
        {
            yield return url;
            if (ButtonFacebookLoggedIn == null)
            {
                yield break;
            }

            Texture2D textFb2 = new Texture2D(url.texture.width, url.texture.height, TextureFormat.ARGB32, false);
            url.LoadImageIntoTexture(textFb2);
            ButtonFacebookLoggedIn.GetComponent<UITexture>().mainTexture = textFb2;
        }
    }

    IEnumerator PlaySound()
    {
        yield return new WaitForSeconds(0.0f);

        AudioController.PlayMusic("Mus_Jingle_MenuOut_Title_Intro");
    }



    /// <summary>
    /// Stores the enemy, starts the attack and runs the post-preload sequence immediately.
    /// </summary>
    void ExecuteAttack(NetworkPlayer enemy)
    {
        LevelAttack.PlayerToAttack = enemy;
        LevelAttack.StartNewAttack();
        StartAnimationCallback();
    }

    void PreloadNextLevel()
    {
        sceneLoader.LoadScene(m_nextLevelToLoad, StartAnimationCallback);
    }

    /// <summary>
    /// Acts as a toggle: while the logged-in button is shown, it logs out and restores the login
    /// button; otherwise it starts a login.
    /// </summary>
    public void FacebookLogin()
    {
        if (ButtonFacebookLoggedIn.activeSelf)
        {
            FB.Logout();
            ButtonFacebookLoggedIn.SetActive(false);
            ButtonFacebook.SetActive(true);
        }
        else
        {
            FacebookManager.Login();
        }
    }

    public void GPGLogin()
    {
        GPGManager.Login();
    }

    /// <summary>
    /// Only records the press; Update acts on it once the preload and the intro animation are both
    /// done.
    /// </summary>
    public void StartClicked()
    {
        m_startClicked = true;
    }

    /// <summary>
    /// Removes the static event handlers so they do not call into a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        FacebookManager.OnLoginComplete -= FacebookManager_OnLoginComplete;
        GPGManager.OnLoginComplete -= OnGPGLoggedin;
    }


}
