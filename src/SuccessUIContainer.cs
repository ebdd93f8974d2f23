/*
 * Drives one achievement board. It fills the labels, reward icons and step stars from its Success,
 * as either a normal or a meta board, and rebuilds whenever the Success sets NeedRefreshVisual.
 * Update watches State and NeedRefreshVisual each frame. GetReward collects through
 * OnCollectReward, plays a star animation that ends by re-running the matching initialiser, then
 * notifies the manager, sends analytics and saves. Completed successes go through
 * InitialiseCompleteState, which greys out the last step's rewards and stamps a finish marker in
 * the player colour, and UpdateProgressBar converts stored counters per ID through
 * GetInterpretedVar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SuccessUIContainer : MonoBehaviour
{
    public Success SuccesComponent;
    public UILabel Title;
    public UILabel Description;
    public UIButton RewardButton;
    public UIGrid RewardGrid;
    public GameObject StepsParent;

    /// <summary>
    /// Holds the last State seen by Update; a mismatch with the Success is what triggers the reward
    /// button refresh.
    /// </summary>
    public SuccesState UIState;

    public UILabel RewardCountLabel;

    public GameObject XPRewardObj;
    public GameObject SCRewardObj;
    public GameObject HCRewardObj;
    public GameObject MineRewardObj;
    public GameObject GeyserObj;
    public GameObject Tank1Obj;
    public GameObject Tank2Obj;
    public GameObject Tank3Obj;
    public GameObject Soldier1Obj;
    public GameObject Soldier2Obj;
    public GameObject Soldier3Obj;
    public GameObject Turret3Obj;
    public GameObject Card;

    public GameObject FinishObj;
    public GameObject IconAtt;
    public GameObject IconDef;
    public GameObject IconPro;
    public GameObject XSprite;
    public GameObject RewardRect;

    public UISlider ProgressBar;
    public UILabel ProgressLabel;
    /// <summary>
    /// Records which initialiser built this board, so that refreshes and the reward animation reuse
    /// the same one.
    /// </summary>
    private bool m_isMeta;

    public void Start()
    {
    }

    public IEnumerator SuccessAnimation(bool isMeta)
    {
        StepsParent.SetActive(true);
        // Picks the star for the step just collected. Stars fill from the right: with 3 steps and
        // CurrentStep now 1, 4 - (3 - 1) = 2 gives Step02, the first of the three stars used
        // (Step02 to Step04).
        GameObject star = StepsParent.transform.FindChild("Step0" + (4 - (SuccesComponent.TotalStepCount - SuccesComponent.CurrentStep))).gameObject;
        star.SetActive(true);
        GameObject starChild = star.transform.GetChild(0).gameObject;
        UISprite sprite = starChild.GetComponent<UISprite>();
        sprite.enabled = true;
        sprite.alpha = 0.0f;
		// The star starts five times larger, transparent and rotated 45 degrees, then tweens to
		// normal size, full alpha and no rotation over 0.2 s.
		starChild.transform.localScale = 5.0f * Vector3.one;
		starChild.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 45.0f);
		TweenScale.Begin(starChild, 0.2f, Vector3.one);
		TweenAlpha.Begin(starChild, 0.1f, 1.0f);
		TweenRotation.Begin(starChild, 0.2f, Quaternion.identity);

		// The rebuild waits for the tweens because the initialisers reset each star sprite's
		// enabled state from CurrentStep.
		yield return new WaitForSeconds(0.2f);

		GenericTool.TweenScaleBumpIn(gameObject, Vector3.one);

        if (isMeta)
            InitialiseAsMetaSucces();
        else
            Initialise();
    }

	public void Initialise()
	{
		m_isMeta = false;
		Title.text = SuccesComponent.GetTitle();
		Description.text = SuccesComponent.GetDescription();
		// The button is shown and clickable only while a reward is waiting to be collected.
		RewardButton.gameObject.SetActive(SuccesComponent.State == SuccesState.Unlocked);
		RewardButton.enabled = SuccesComponent.State == SuccesState.Unlocked;

		int xpCount = SuccesComponent.GetXpReward();
		int SoftCount = SuccesComponent.GetSoftReward();
		int itemCount = SuccesComponent.GetItemRewardAmound();
		int HCCount = SuccesComponent.GetHardReward();
		int cardCount = SuccesComponent.GetCardReward();

		// Every item icon is switched off first, so that only the icon matching the current item
		// reward, if there is one, is turned back on below.
		MineRewardObj.SetActive(false);
		GeyserObj.SetActive(false);
		Tank1Obj.SetActive(false);
		Tank2Obj.SetActive(false);
		Tank3Obj.SetActive(false);
		Soldier1Obj.SetActive(false);
		Soldier2Obj.SetActive(false);
		Soldier3Obj.SetActive(false);
		Turret3Obj.SetActive(false);
		Card.SetActive(false);
		FinishObj.SetActive(false);

		XSprite.SetActive(true);

		RewardRect.SetActive(SuccesComponent.State == SuccesState.Locked);

		if (SuccesComponent.State == SuccesState.Completed)
		{
			// The out arguments replace the counts read above with the last step's values. The
			// return skips the icon and star setup below, which InitialiseCompleteState does
			// itself, and it also skips the InitialisedSuccesPanelCount increment.
			InitialiseCompleteState(out HCCount, out xpCount, out SoftCount, out itemCount);
			return;
		}

		CommonLoader.SpecialItem itemType = SuccesComponent.GetItemReward();
		switch (itemType)
		{
			case CommonLoader.SpecialItem.None:
				break;
			case CommonLoader.SpecialItem.Bomb:
				MineRewardObj.SetActive(true);
				break;
			case CommonLoader.SpecialItem.Geyser:
				GeyserObj.SetActive(true);
				break;
			case CommonLoader.SpecialItem.Soldiers:
				// Upgrade levels 1 to 3 each map to their own icon; any other level shows none.
				if (SuccesComponent.GetItemRewardUpgrade() == 1)
					Soldier1Obj.SetActive(true);
				if (SuccesComponent.GetItemRewardUpgrade() == 2)
					Soldier2Obj.SetActive(true);
				if (SuccesComponent.GetItemRewardUpgrade() == 3)
					Soldier3Obj.SetActive(true);
				break;
			case CommonLoader.SpecialItem.Tank:
				if (SuccesComponent.GetItemRewardUpgrade() == 1)
					Tank1Obj.SetActive(true);
				if (SuccesComponent.GetItemRewardUpgrade() == 2)
					Tank2Obj.SetActive(true);
				if (SuccesComponent.GetItemRewardUpgrade() == 3)
					Tank3Obj.SetActive(true);
				break;
			case CommonLoader.SpecialItem.Turret:
				if (SuccesComponent.GetItemRewardUpgrade() == 3)
					Turret3Obj.SetActive(true);
				break;
		}

		// One shared label shows a single count, and later non-zero rewards overwrite earlier
		// ones. Priority is card, hard, item, soft, then XP, so a reward of 50 XP and 2 cards
		// shows 2.
		RewardCountLabel.text = " ";
		if (xpCount > 0)
			RewardCountLabel.text = xpCount.ToString();
		if (SoftCount > 0)
			RewardCountLabel.text = SoftCount.ToString();
		if (itemCount > 0)
			RewardCountLabel.text = itemCount.ToString();
		if (HCCount > 0)
			RewardCountLabel.text = HCCount.ToString();
		if (cardCount > 0)
			RewardCountLabel.text = cardCount.ToString();

		XPRewardObj.SetActive(xpCount > 0);
		SCRewardObj.SetActive(SoftCount > 0);
		HCRewardObj.SetActive(HCCount > 0);
		Card.SetActive(cardCount > 0);

		StepsParent.SetActive(true);

		// There are four star slots, filled from the right. Slot i is used when TotalStepCount > 3
		// - i, so 2 steps use Step03 and Step04.
		for (int i = 0; i < 4; i++)
		{
			GameObject step = StepsParent.transform.FindChild("Step0" + (i + 1)).gameObject;
			bool stepIsChained = SuccesComponent.TotalStepCount > 3 - i;
			step.SetActive(stepIsChained);
			if (stepIsChained)
			{
				// A used star is lit when its slot lies before CurrentStep + (4 - TotalStepCount).
				// With 3 steps and CurrentStep 1 the bound is 2, so only Step02 is lit.
				if (i >= SuccesComponent.CurrentStep + (4 - SuccesComponent.TotalStepCount))
					step.transform.GetChild(0).gameObject.GetComponent<UISprite>().enabled = false;
				else
					step.transform.GetChild(0).gameObject.GetComponent<UISprite>().enabled = true;
			}
		}

		// Update calls this on every refresh, so the manager's counter rises once per build,
		// including rebuilds.
		SuccesManager.Instance.InitialisedSuccesPanelCount++;
	}

    public void InitialiseAsMetaSucces()
    {
        m_isMeta = true;
        Title.text = SuccesComponent.GetTitle();
        Description.text = SuccesComponent.GetDescription();
        RewardButton.gameObject.SetActive(SuccesComponent.State == SuccesState.Unlocked);
        RewardButton.enabled = SuccesComponent.State == SuccesState.Unlocked;

        int xpCount = SuccesComponent.GetXpReward();
        int SoftCount = SuccesComponent.GetSoftReward();
        int HCCount = SuccesComponent.GetHardReward();

        RewardRect.SetActive(SuccesComponent.State == SuccesState.Locked);

        FinishObj.SetActive(false);

        var SCLabel = SCRewardObj.GetComponentInChildren<UILabel>();
        var HCLabel = HCRewardObj.GetComponentInChildren<UILabel>();

        // Meta boards reuse the completed styling, then force both currency icons on and give the
        // hard-currency label the soft label's colour. There is no return here: with CurrentStep
        // equal to TotalStepCount the star bound below becomes 4, so every used star is lit.
        if (SuccesComponent.State == SuccesState.Completed)
        {
            int int_float_param = 0;
            InitialiseCompleteState(out HCCount, out xpCount, out SoftCount, out int_float_param);
            HCLabel.color = SCLabel.color;
            SCRewardObj.SetActive(true);
            HCRewardObj.SetActive(true);
        }

        // Labels are written only for positive counts, so a zero leaves whatever text was there
        // before.
        if (SoftCount > 0)
            SCLabel.text = SoftCount.ToString();
        if (HCCount > 0)
            HCLabel.text = HCCount.ToString();

        StepsParent.SetActive(true);

        for (int i = 0; i < 4; i++)
        {
            GameObject step = StepsParent.transform.FindChild("Step0" + (i + 1)).gameObject;
            bool stepIsChained = SuccesComponent.TotalStepCount > 3 - i;
            step.SetActive(stepIsChained);
            if (stepIsChained)
            {
                if (i >= SuccesComponent.CurrentStep + (4 - SuccesComponent.TotalStepCount))
                    step.transform.GetChild(0).gameObject.GetComponent<UISprite>().enabled = false;
                else
                    step.transform.GetChild(0).gameObject.GetComponent<UISprite>().enabled = true;
            }
        }
        SuccesManager.Instance.InitialisedSuccesPanelCount++;
    }

    private void InitialiseCompleteState(out int HCCount, out int xpCount, out int SoftCount, out int itemCount)
    {
        xpCount = SuccesComponent.GetXpReward(SuccesComponent.TotalStepCount - 1);
        SoftCount = SuccesComponent.GetSoftReward(SuccesComponent.TotalStepCount - 1);
        itemCount = SuccesComponent.GetItemRewardAmound(SuccesComponent.TotalStepCount - 1);
        var cardCount = SuccesComponent.GetCardReward(SuccesComponent.TotalStepCount - 1);
        HCCount = SuccesComponent.GetHardReward(SuccesComponent.TotalStepCount - 1);

        // Fixed grey tints for completed boards: XColor is light grey at about 46% alpha, and
        // SColor is dark grey at about 35%.
        Color XColor = new Color(208.0f / 255, 208.0f / 255, 208.0f / 255, 117.0f / 255);
        Color SColor = new Color(90.0f / 255, 88.0f / 255, 86.0f / 255, 90.0f / 255); 

        FinishObj.SetActive(true);
        var color = GameTools.PlayerColor;
        color.a = 0.5f;
        FinishObj.GetComponentInChildren<UILabel>().effectColor = color;
        FinishObj.GetComponentInChildren<UILabel>().color = GameTools.PlayerColor;
        // Integer Random.Range excludes its upper bound, so the tilt runs from -10 to 9 degrees.
        // The offset is added, not assigned, so repeated calls accumulate it.
        FinishObj.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(-10, 10)));
        FinishObj.transform.localPosition += new Vector3(UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(-10, 20), 0.0f);

        RewardCountLabel.color = SColor;
        foreach (UIWidget widget in XSprite.GetComponentsInChildren<UIWidget>())
        {
            widget.color = SColor;
        }
        XPRewardObj.GetComponent<UILabel>().color = SColor;
        XPRewardObj.GetComponent<UILabel>().effectColor = XColor;
        foreach (UIWidget widget in SCRewardObj.GetComponentsInChildren<UIWidget>())
        {
            widget.color = XColor;
        }
        SCRewardObj.GetComponent<UIWidget>().color = XColor;
        HCRewardObj.GetComponent<UIWidget>().color = XColor;

        XPRewardObj.SetActive(xpCount > 0);
        Card.SetActive(cardCount > 0);
        SCRewardObj.SetActive(SoftCount > 0);
        Card.SetActive(cardCount > 0);
        HCRewardObj.SetActive(HCCount > 0);

        // Same last-write-wins label as in Initialise, but the order here gives priority to hard,
        // then item, soft, card, and XP last.
        if (xpCount > 0)
            RewardCountLabel.text = xpCount.ToString();
        if (cardCount > 0)
            RewardCountLabel.text = cardCount.ToString();
        if (SoftCount > 0)
            RewardCountLabel.text = SoftCount.ToString();
        if (itemCount > 0)
            RewardCountLabel.text = itemCount.ToString();
        if (HCCount > 0)
            RewardCountLabel.text = HCCount.ToString();

        // Tank3Obj is checked on its own, the MineRewardObj check guards the rest of the icon set,
        // and Card is tinted again afterwards in either case.
        if (Tank3Obj != null)
        {
            Tank3Obj.GetComponent<UIWidget>().color = XColor;
        }
        if (MineRewardObj != null)
        {
            MineRewardObj.GetComponent<UIWidget>().color = XColor;
            GeyserObj.GetComponent<UIWidget>().color = XColor;
            Tank1Obj.GetComponent<UIWidget>().color = XColor;
            Tank2Obj.GetComponent<UIWidget>().color = XColor;
            Soldier1Obj.GetComponent<UIWidget>().color = XColor;
            Soldier2Obj.GetComponent<UIWidget>().color = XColor;
            Soldier3Obj.GetComponent<UIWidget>().color = XColor;
            Turret3Obj.GetComponent<UIWidget>().color = XColor;
            Card.GetComponent<UIWidget>().color = XColor;
        }
        Card.GetComponent<UIWidget>().color = XColor;

        // Every used star is lit, since a completed success has passed all of its steps.
        for (int i = 0; i < 4; i++)
        {
            GameObject step = StepsParent.transform.FindChild("Step0" + (i + 1)).gameObject;
            bool stepIsChained = SuccesComponent.TotalStepCount > 3 - i;
            step.SetActive(stepIsChained);
            if (stepIsChained)
                step.transform.GetChild(0).gameObject.GetComponent<UISprite>().enabled = true;
        }
    }

    public void UpdateProgressBar()
    {
        // The goal and the current value go through the same per-ID interpretation, so packed
        // counters are compared in the same units.
        var goalProgress = GetInterpretedVar(SuccesComponent.GetVarStep());
        var currentProgress = GetInterpretedVar(SuccesManager.Instance.GetVarData(SuccesComponent.ID));

        var cursor = goalProgress == 0 ? 0 : (float)currentProgress / goalProgress;

        // Once the reward is available or taken, the bar shows full with a blank label.
        if (SuccesComponent.State == SuccesState.Unlocked || SuccesComponent.State == SuccesState.Completed)
        {
            ProgressLabel.text = " ";
            ProgressBar.value = 1;
        }
        else
        {
            if (SuccesComponent.IsHidden)
            {
                ProgressLabel.text = string.Empty;
            }
            else
            {
                // A zero goal shows 0/1 and an empty bar instead of dividing by zero; a value of 3
                // against a goal of 10 shows 3/10 and 0.3.
                ProgressLabel.text = goalProgress == 0 ? "0/1" : (currentProgress.ToString() + "/" + goalProgress);
            }

            if (goalProgress == 0)
                ProgressBar.value = 0;
            else
                ProgressBar.value = (float)currentProgress / goalProgress;
        }
    }

    /// <summary>
    /// Turns a stored counter into a displayable count depending on the success ID; IDs not listed
    /// pass through unchanged.
    /// </summary>
    private int GetInterpretedVar(int initialVar)
    {
        // For these two IDs the value is a bit set with one bit per colour ID, 0 to 5. Each set
        // bit counts except the player's own; 0b101011 with ColorID 1 gives 3.
        if (SuccesComponent.ID == "AA014" ||
            SuccesComponent.ID == "AD014")
        {
            var result = 0;
            for (int i = 5; i > -1; i--)
            {
                var ColorVal = (int)Mathf.Pow(2, i);
                if (initialVar >= ColorVal)
                {
                    if (i != GameTools.Player.ColorID)
                        result++;

                    initialVar -= ColorVal;
                }
            }

            return result;
        }

        if (SuccesComponent.ID == "AP006")
        {
            // Values above 100 display as 0.
            if (initialVar <= 100)
                return initialVar;
            else
                return 0;
        }

        if (SuccesComponent.ID == "AA018")
        {
            // AA018 always reads 0, so its goal is 0 too and the bar stays empty with 0/1 until
            // the success is unlocked.
            return 0;
        }

        if (SuccesComponent.ID == "AD017")
        {
            // AD017 packs one 4-bit count per colour. Each byte is split into its low and then its
            // high nibble, and the result is the smallest count among colours 0 to 5, skipping the
            // player's. On little-endian platforms, 0x00321321 with ColorID 0 gives nibbles
            // 1,2,3,1,2,3 and so a minimum of 1.
            var currentInfoVar = initialVar;
            var bytesOfVar = System.BitConverter.GetBytes(currentInfoVar);
            var listOfBytes = new List<byte>();
            foreach (var b in bytesOfVar)
            {
                // Shifting left and then right within a byte clears the high nibble, keeping only
                // the low 4 bits.
                byte lowByte = (byte)(b << 4);
                lowByte >>= 4;
                listOfBytes.Add(lowByte);
                listOfBytes.Add((byte)(b >> 4));
            }

            int min = 99;
            for (int i = 0; i < 6; i++)
            {
                if (i == GameTools.Player.ColorID)
                {
                    continue;
                }

                min = Mathf.Min(listOfBytes[i], min);
            }

            return min;
        }

        return initialVar;
    }

	// Update is called once per frame
	public void Update ()
	{
	    // Only a change of State is acted on, and only a change to Unlocked touches the button.
	    if (UIState != SuccesComponent.State)
	    {
	        UIState = SuccesComponent.State;
	        if (UIState == SuccesState.Unlocked)
	        {
	            RewardButton.enabled = true;
	            RewardButton.gameObject.SetActive(true);
	        }
	    }

        // Each refresh request is handled once and then cleared, with the progress bar updated
        // before the rebuild.
        if (SuccesComponent.NeedRefreshVisual)
        {
            UpdateProgressBar();
            if (m_isMeta)
                InitialiseAsMetaSucces();
            else
                Initialise();
            SuccesComponent.NeedRefreshVisual = false;
        }
    }

    public void GetReward()
    {
        // The button is disabled before collecting, so it stops responding while the animation
        // runs.
        RewardButton.enabled = false;
        SuccesComponent.OnCollectReward();

        // The animation starts after OnCollectReward has advanced CurrentStep, which its star
        // index depends on.
        StartCoroutine(SuccessAnimation(m_isMeta));
        SuccesManager.Instance.CallVerifySucces(SuccesComponent.ID, SuccesManager.Instance.GetVarData(SuccesComponent.ID));

        // TutorialStep 9 sends the first-achievement event; every other case, including a null
        // player, sends the general one.
        if (GameTools.Player != null && GameTools.Player.TutorialStep == 9)
        {
            Analytics.Instance.FirstAchievementGetReward(SuccesComponent.ID, SuccesComponent.GetHardReward(),
                SuccesComponent.GetSoftReward(), SuccesComponent.GetXpReward(), (int)SuccesComponent.GetItemReward(),
                SuccesComponent.GetItemRewardAmound(), 0, 0, 0, 0, 0);
        }
        else
        {
            Analytics.Instance.AchievementGetReward(SuccesComponent.ID, SuccesComponent.GetHardReward(),
                SuccesComponent.GetSoftReward(), SuccesComponent.GetXpReward(), (int)SuccesComponent.GetItemReward(),
                SuccesComponent.GetItemRewardAmound(), 0, 0, 0, 0, 0);
        }
        
        // The tutorial wait is released only before tutorial step 10.
        if (GameTools.Player != null && GameTools.Player.TutorialStep < 10)
	        TutoMacroManager.WaitPlayerInput = false;

        // This needs a SuccesGridManager among the board's parents.
        GetComponentInParent<SuccesGridManager>().VerifyUnlockedAchievment();

        SuccesManager.Instance.PushToDataBase(false);
    }
}
