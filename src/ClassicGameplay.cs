/*
 * Runs one attack level: Awake chooses the boss mode and publishes the static Instance, Initialize
 * spawns the player's starting squad and starts the intro coroutine TransitionIn, and Update
 * watches the current squad, refreshes the reserve gauge and calls GameOver when no squad remains.
 * State gates the flow: Update only does its work while it is Playing, and SetGameOver, SetVictory
 * and SetTutoVictory return unless it is Playing, then move it to GameOver or Victory, so each
 * takes effect at most once per Playing period. Kills reach AddGauge, which fills m_nbKills;
 * GetCurrentGauge turns that into 0 to 10 steps, and UseReserve spends a full gauge to add
 * soldiers to the current squad. Squads killed within TimeToCombo of each other build a combo
 * chain that spawns medals or a power-up. After a win or loss, Restart and OnFinishAttack push
 * achievement and quest data and load the next scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Generic gameplay script to inherit
/// </summary>
public class ClassicGameplay : MonoBehaviour
{

    #region FIELDS

    // Defines whether or not the current mode is boss mode
    private static BossModeState s_bossModeActive;

    // We have to store square to analyse about succes
    public int SoldiersLost;
    public int SoldiersLostByTank;
    public int MercenaryLost;
    public int DefenseUnitDestroyed;
    public int FireShot;

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy; GetCurrentGauge and UpdateGaugeSprite read their
    /// values through this static rather than through the current object.
    /// </summary>
    public static ClassicGameplay Instance;
    public GameObject FadeFireworks;                                // Fireworks

    /// <summary>
    /// Seconds allowed between two squad kills for the second to extend the chain in
    /// SquadKilledToCombo; also copied into each combo feedback's RemoveTimer.
    /// </summary>
    public float TimeToCombo;                                       // Time to increment combo
    public GoAction.Direction Orientation;                          // First squad orientation
    public bool GameEnded;                                          // Used to have game end incremental value calculation

    public ScoringDatas ScoringData;

    public bool Initialized;                                        // Was the gameplay initialized?

    public GameState State;									        // The state of the gameplay (cinematic / playing)
    /// <summary>
    /// Holds realtimeSinceStartup plus the StopTimeWithDelay delay, which is the real-time moment
    /// time freezes, not the moment the pause was requested.
    /// </summary>
    public float TimeWhenPauseStarts;                               // Keep track of time when pause started
    bool m_gameplayPaused;                                          // Is the gameplay actually paused?
    bool m_tutoPause;                                               // Is the tuto pausing the gameplay
    bool m_PlayerAskedPause;                                        // The player pause the game
    public GameObject MedalsParent;                                 // All medals must be under MedalsParent, so we reference it to instantiate medals
    public int PiecesWon;                                           // The pieces won during the map combats
    public GameObject OverlayCamera;

    /// <summary>
    /// Divisor in GetCurrentGauge and UpdateGaugeSprite, so it must stay above zero. With the
    /// default 1, a full gauge of 10 steps needs m_nbKills to reach 10.
    /// </summary>
    public int KillToNextStep = 1;                                  // The number of soldiers needed to fill the corresponding number of reserves.
    /// <summary>
    /// Taken from Time.time in Start; SetGameOver and SetVictory subtract it to get the assault
    /// duration.
    /// </summary>
    float m_timeStartAssault;                                       // The time from the player clicked attack to the success or failure of the attack
    public bool FirstMoveDone;                                      // Did the player order the first move of his team

    /// <summary>
    /// Grows by one on each successful UseReserve and is never reset here, so it counts reserve
    /// calls for the whole level.
    /// </summary>
    private int m_callReserveCount;                                 // The number of time the player activated his reserve
    /// <summary>
    /// Zero when no chain is running; SquadKilledToCombo increments it before use, so the first
    /// chained kill is 1 and it also serves as the index into m_currentCombo.
    /// </summary>
    private int m_currentChain;                                     // The number of squads killed in a chain
    /// <summary>
    /// Last value of GetCurrentGauge plus one (1 to 11), kept so the ready sound plays only on the
    /// frame the gauge first becomes full.
    /// </summary>
    private int m_lastGauge;                                        // The reserve gauge 

    /// <summary>
    /// Sized to 10 in Awake; slot 0 is never written because m_currentChain is at least 1 when
    /// used, so only chains 1 to 9 get a feedback object.
    /// </summary>
    private GameObject[] m_currentCombo;                            // The current combo number to display

    /// <summary>
    /// Set once fewer than 4 soldiers remain and cleared again when UseReserve runs in that state.
    /// </summary>
    private bool m_playingLooseMusic;                               // Did we set off the last soldier loose music?

    /// <summary>
    /// Starts at 0, so a first kill within TimeToCombo seconds of level start counts as a chain.
    /// </summary>
    private float m_lastKilledSquadTime;                            // Time from when we killed the last squad
    /// <summary>
    /// Float reserve total filled by AddGauge with bonuses applied, clamped by UpdateGaugeSprite
    /// and set back to 0 by UseReserve.
    /// </summary>
    private float m_nbKills;                                        // The number of kills to fill the reserve gauge
    private GameObject m_medalsParent;                              // Parent of the medals
    private GameObject m_prisonnersParent;                          // Parent of the prisonners   
    private GameObject m_pauseScript;

    /// <summary>
    /// Counts whole kills since the last push; PushLocalInfoToSucces sends it and sets it back to
    /// 0.
    /// </summary>
    private int m_tmpSoldierKillCount;                              // tmp variable used to store the number of kill between to submit of info.
    /// <summary>
    /// Starts at 0, so in Update the first kill drives it negative on that same frame and the first
    /// batch is sent at once; after each push it restarts at 20, so later batches go out every 20
    /// seconds of Playing time while kills are pending.
    /// </summary>
    private float m_sendSuccesInfoTimer;                            // Countdown before sending the soldier kills to the server.

    // Backup for time & helper values
    public float ReservePerKill = 1f;                               // The number of gauge unit filled to detroy one enemy
    public int BossMinimumSoldier = 50;
    public int BossMaxSoldier = 60;
    /// <summary>
    /// Cap on the gauge as a fraction of full: with KillToNextStep 1 a full gauge is 10 and
    /// m_nbKills is clamped to 12, keeping up to 20% overflow.
    /// </summary>
    public float ReservePercentMaxValue = 1.2f;

    // The number of soldier the user has. This variable is tied to the gauge variable
    int m_initialSoldierKillCount;

    // When we need to refresh the gauge (for performance cause) we change this 
    bool m_needRefreshReserve;

    #endregion FIELDS

    private void OnDestroy()
    {
        // Cleared so static callers do not keep reaching a destroyed component after the scene
        // unloads.
        Instance = null;
    }

    #region PROPERTIES
    /// <summary>
    /// Keep track of boss mode
    /// </summary>
    public static BossModeState BossModeActive
    {
        get { return s_bossModeActive; }
        set { s_bossModeActive = value; }
    }

    public float NbKills
    {
        // Raw total; it can exceed the cap until UpdateGaugeSprite next clamps it.
        get { return m_nbKills; }
    }

    /// <summary>
    /// Pause or unpause the gameplay
    /// </summary>
    public bool GameplayPaused
    {
        get
        {
            return m_gameplayPaused;
        }

        // Needs m_medalsParent, which Initialize assigns, so it must not be set before Initialize
        // runs. Pausing hides the medal layer and pauses the game audio categories, and time stops
        // only after a short delay; unpausing restores the categories and time scale at once.
        set
        {
            m_medalsParent.SetActive(!value);

            if (value)
            {
                AudioController.PauseCategory("barks");
                AudioController.PauseCategory("fight");
                AudioController.PauseCategory("foleys");
                AudioController.PauseCategory("jingles");
                AudioController.PauseSound("Gui_CaptureCamp_Lp");
                AudioController.PauseSound("Gui_CaptureCamp_Reverse_Lp");

                if (m_PlayerAskedPause)
                {
                    // The misc category is paused only if m_PlayerAskedPause is already true when
                    // this setter runs.
                    AudioController.PauseCategory("misc");
                }

                // The flag is true at once, but Time.timeScale drops to 0 only when the
                // coroutine's 0.1 second scaled wait ends.
                StartCoroutine(StopTimeWithDelay());
                m_gameplayPaused = true;
            }
            else
            {
                AudioController.UnpauseCategory("barks");
                AudioController.UnpauseCategory("fight");
                AudioController.UnpauseCategory("foleys");
                AudioController.UnpauseCategory("jingles");
                AudioController.UnpauseCategory("misc");
                AudioController.UnpauseSound("Gui_CaptureCamp_Lp");
                AudioController.UnpauseSound("Gui_CaptureCamp_Reverse_Lp");
                
                // Change it only when you resume the Game.
                // If we do it directly when we press pause button we're going to resume the game because this call is into the update.
                m_gameplayPaused = false;
                m_PlayerAskedPause = false;
                // Time scale goes back to exactly 1, not to any value it held before the pause.
                Time.timeScale = 1f;
            }
        }
    }

    public bool TutoPause
    {
        get { return m_tutoPause; }
        set
        {
            // GameplayPaused is set first, so the pause side effects run before m_tutoPause
            // changes.
            GameplayPaused = value;
            m_tutoPause = value;
        }
    }

    private IEnumerator StopTimeWithDelay(float delay = 0.1f)
    {
        // WaitForSeconds runs on scaled time, so the freeze comes 0.1 game seconds later, and
        // TimeWhenPauseStarts is set ahead to match that moment.
        TimeWhenPauseStarts = Time.realtimeSinceStartup + delay;
        yield return new WaitForSeconds(delay);
        Time.timeScale = 0;
    }


    public bool PlayerAskedPause
    {
        get { return m_tutoPause; }
        // Goes through GameplayPaused before storing m_PlayerAskedPause.
        set
        {
            GameplayPaused = value;
            m_PlayerAskedPause = value;
        }
    }

    #endregion PROPERTIES

    /// <summary>
    /// The unity awake method
    /// </summary>
    void Awake()
    {
        // Initialize boss state
        BossGeneric.IsBossFighting = false;

        // Test mode is kept as is. Otherwise, when the target has saved boss data, attacking
        // another player's ID always enters Fight, while attacking your own ID enters Fight only
        // if that boss is Active; with no boss data the mode stays as it was.
        if (BossModeActive != BossModeState.Test && LevelAttack.PlayerToAttack != null && LevelAttack.PlayerToAttack.SaveBossData != null)
        {
            if (GameTools.Player != null && GameTools.Player.ID == LevelAttack.PlayerToAttack.ID)
            {
                if (LevelAttack.PlayerToAttack.BossStatus == NetworkPlayer.BossState.Active)
                {
                    BossModeActive = BossModeState.Fight;
                    BossGeneric.BossData = LevelAttack.PlayerToAttack.SaveBossData;
                }
            }
            else
            {
                BossModeActive = BossModeState.Fight;
                BossGeneric.BossData = LevelAttack.PlayerToAttack.SaveBossData;
            }
        }

        // Turns off the connection-trouble popup for the level; nothing in this class turns it
        // back on.
        NetworkWrapper.Instance.ConnectionTroublesPopupEnabled = false;

        // Ten slots for combo feedback objects, indexed by chain length.
        m_currentCombo = new GameObject[10];

        // ScoringData must be set before Awake, since its Steps are read here.
        ScoringLevel.setSteps(ScoringData.Steps);

        Instance = this;
        // Cinematic keeps Update's Playing branch and the end-of-game methods idle until
        // TransitionIn switches to Playing.
        State = GameState.Cinematic;

        GameObject rootVersus = GameObject.Find("RootVersus");
        // With no RootVersus object the screen starts black; when it exists, TransitionIn fades
        // from it and destroys it instead.
        if (rootVersus == null)
        {
            CameraFade.SetBlackScreen();
        }

        // Tutorial scene or tutorial step up to 17: the hand root is created under this object's
        // parent and renamed HandRoot so later code can find it by name.
        if (Application.loadedLevelName == "scene_tuto_micro" || (GameTools.Player != null && GameTools.Player.TutorialStep <= 17))
        {
            Transform parentNGUI = transform.parent;
            GameObject contenu = Instantiate(Resources.Load("Tuto/HandTutoRoot")) as GameObject;
            contenu.name = "HandRoot";
            contenu.transform.parent = parentNGUI;

            // Placed 50000 units down, out of view, until tutorial code moves it.
            contenu.transform.localPosition = new Vector3(0, -50000, 0);
        }

        PiecesWon = 0;
    }

    /// <summary>
    /// Precaches the necessary assets for the level
    /// </summary>
    private void Preload()
    {
        // Preload prefabs (only for faster loading during the game)
        GameObjectExtension.PreloadPrefab("Feedbacks/TankDestroyed");
        GameObjectExtension.PreloadPrefab("Feedbacks/TankTurret");
        GameObjectExtension.PreloadPrefab("TargetTank");
        GameObjectExtension.PreloadPrefab("TankLoad");
        GameObjectExtension.PreloadPrefab("Feedbacks/ShootLine");
        GameObjectExtension.PreloadPrefab("Feedbacks/ShadowLine");
        GameObjectExtension.PreloadPrefab("Feedbacks/ShadowTurret");
        GameObjectExtension.PreloadPrefab("Feedbacks/TurretHitGround");
        GameObjectExtension.PreloadPrefab("Feedbacks/TankExplosion");
        GameObjectExtension.PreloadPrefab("Feedbacks/PlayerSquadUI");
        GameObjectExtension.PreloadPrefab("Feedbacks/Track");
        GameObjectExtension.PreloadPrefab("TargetTurret");
        GameObjectExtension.PreloadPrefab("Feedbacks/Smoke");

        // Preload scripts
        foreach (string scriptName in CommonLoader.Instance.ScriptsToPrecache)
        {
            // Precaches every script named in CommonLoader's list before any tutorial- or
            // boss-specific scripts.
            ScriptAssetsManager.Precache(scriptName);
        }

        // Tutorial assets
        if (Application.loadedLevelName == "scene_tuto_micro")
        {
            ScriptAssetsManager.Precache("TutoFight1");
            ScriptAssetsManager.Precache("TutoMicroStart_1");
            ScriptAssetsManager.Precache("TutoCapture");
            ScriptAssetsManager.Precache("TutoMicroStart_2");
            ScriptAssetsManager.Precache("Def");
        }

        // Boss assets
        if (BossModeActive != BossModeState.None)
        {
            // Boss assets load whenever the mode is not None, which also covers Test and
            // Challenge.
            GameObjectExtension.PreloadPrefab("Boss");
            GameObjectExtension.PreloadPrefab("Tank2");
            GameObjectExtension.PreloadPrefab("Tank3");
            ScriptAssetsManager.Precache("BossMode");
            ScriptAssetsManager.Precache("Crazy");
            ScriptAssetsManager.Precache("BossAI");
            ScriptAssetsManager.Precache("BossAI_phase2");
            ScriptAssetsManager.Precache("TankAI2");
            ScriptAssetsManager.Precache("TankAI3");
        }
    }

    public void SetMedalsAndPrisonners(bool enable)
    {
        // Both parents are assigned in Initialize, so this must not be called before it.
        m_medalsParent.SetActive(enable);
        m_prisonnersParent.SetActive(enable);
    }

    /// <summary>
    /// Initializes the attack
    /// </summary>
    public void Initialize()
    {
        // Assets are precached before any squad is created.
        Preload();
        TeamInformations.Instance.SetPlayerIndexInfos(2, 1);

        // Cached here because GameplayPaused, the spawn methods and the combo feedback parent
        // objects under this field.
        m_medalsParent = MedalsParent;
        m_prisonnersParent = GameObject.Find("PrisonnersParent");

        GameObject start = GameObject.Find("Start");
        if (start == null)
            Logger.LogError("Can't find the 'Start' position");

        Vector3 startPos = start.transform.position;
        Squad squad = null;

        if (MercenariesManager.Instance != null)
        {
            MercenariesManager.Instance.Initialize();
        }

        // Nine units normally, 27 on scenes whose name contains Boss. With a mercenary chosen,
        // count - 1 soldiers plus one mercenary are spawned, so 9 becomes 8 soldiers and 1
        // mercenary.
        int count = 9 + 0;
        if (Application.loadedLevelName.Contains("Boss"))
        {
            count = 27;
        }

        Soldier.ResetNavMesh();
        if (MercenariesManager.MercenarySelected != -1)
        {
            //Create Squad
            squad = SoldiersManager.Instance.CreateASquadOf(null, 0, startPos, FormationsManager.QuadFormation(count - 1, 2.0f), 1, true, string.Empty, false, false, true, true);

            //Create merceanry squad
            MercenariesManager.MercenaryInfos mercenaryInfos = MercenariesManager.GetCurrentMercenary();
            // The mercenary starts 2 units behind the start point on z and is then merged into the
            // main squad, so the player controls a single squad.
            GameObject squadMercenaryContainer = Instantiate(Resources.Load("Mercenaries/Mercenary") as GameObject, startPos + new Vector3(0, 0, -2), Quaternion.identity) as GameObject;
            squadMercenaryContainer.GetComponent<MercenaryMonoBehavior>().Infos = mercenaryInfos;
            squadMercenaryContainer.GetComponent<MercenaryMonoBehavior>().Initialize();
            Squad squadMercenary = SoldiersManager.Instance.CreateASquadOf(squadMercenaryContainer, 0, startPos + new Vector3(0, 0, -2), FormationsManager.QuadFormation(1, 2.0f), 1, false, string.Empty, false, false, true, false);

            SoldiersManager.Instance.MergeSquads(squadMercenary, squad, true);
        }
        else
        {
            squad = SoldiersManager.Instance.CreateASquadOf(null, 0, startPos, FormationsManager.QuadFormation(count, 2.0f), 1, true, string.Empty, false, false, true, true);
        }

        // With the AddGatling bonus and collection item 2 owned, one more mercenary unit is built
        // the same way and merged into the main squad.
        if (ColorWarState.CurrentBonus != null && ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.AddGatling && CollectionManager.HasItem(2, true))
        {
            MercenariesManager.MercenaryInfos gatlinning = MercenariesManager.GetMercenary(2);
            GameObject squadDrone = Instantiate(Resources.Load("Mercenaries/Mercenary") as GameObject, startPos + new Vector3(0, 0, -2), Quaternion.identity) as GameObject;
            squadDrone.GetComponent<MercenaryMonoBehavior>().Infos = gatlinning;
            squadDrone.GetComponent<MercenaryMonoBehavior>().Initialize();
            Squad squadGatlinning = SoldiersManager.Instance.CreateASquadOf(squadDrone, 0, startPos + new Vector3(0, 0, -2), FormationsManager.QuadFormation(1, 2.0f), 1, false, string.Empty, false, false, true, false);

            SoldiersManager.Instance.MergeSquads(squadGatlinning, squad, true);
        }

        //Do not count boss dual
        ScoringLevel.LocalTotalSoldier += 9;
        // Both totals grow by a flat 9, whatever count was.
        ScoringLevel.LocalCurrentSolidier += 9;

        // Selecting the squad makes it the current squad; Update calls GameOver as soon as there
        // is no current squad.
        SoldiersManager.Instance.SelectSquad(squad);
        SoldiersManager.Instance.MoveCurrentSquad(startPos);

        FirstMoveDone = false;
        GameEnded = false;

        // Music
        AudioController.ClearPaused();
        MusicsManager.Instance.PlayNormalMusic(Application.loadedLevelName, true);

        // Both coroutines start now and run side by side; CheckStartWithAMercenary checks after 5
        // seconds, after the intro's first steps.
        StartCoroutine(CheckStartWithAMercenary());
        StartCoroutine(TransitionIn()); // For the game part only of the initialization.
    }

    private IEnumerator TransitionIn()
    {
        // Starting power up bonus
        if (ColorWarState.CurrentBonus != null && ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.StartWithPowerUp)
        {
            GameObject startGameObject = GameObject.Find("Start");
            PowerUp powerup = SpawnPowerUp(startGameObject.transform.position, true);
            // The power-up is spawned with noRandom true and clicked at once. SpawnPowerUp parents
            // it to m_medalsParent, which Initialize has already set.
            powerup.ClickMedal();
        }

        // Show the current squad
        GameObject rootVersus = GameObject.Find("RootVersus");

        // Intro timeline: 0.6 s (1.0 s in the tutorial scene), show the squad at camera size 35, 1
        // s, start the fade, 0.2 s, zoom to 15, 0.8 s, then Playing.
        yield return new WaitForSeconds(0.6f);

        if (Application.loadedLevelName == "scene_tuto_micro")
			yield return new WaitForSeconds(0.4f);
        
        Vector3 cameraPosition = UI.Instance.ShowCurrentSquad();
        UI.Instance.SetCameraPosition(cameraPosition);
        UI.Instance.SetCamSize(35);
        if (GameTools.Player != null && GameTools.Player.TutorialStep == 8)
        {
            UI.Instance.ForceCameraPosition = false;
        }
        if (rootVersus != null)
        {
            CameraFade.StartAlphaFade(Color.black, false, 1, 0, null);
        }
        yield return new WaitForSeconds(1);

        // Fade out
        StartCoroutine(CameraFade.ShowFadeE(CommonLoader.Instance.TransitionType));
		
		yield return new WaitForSeconds(0.2f);

        UI.Instance.FadeCamSize(15);

        yield return new WaitForSeconds(0.8f);

        // Outside the tutorial scene and without the MoreSoldiers bonus, play starts here; with
        // MoreSoldiers it starts after the extra soldiers appear, and in the tutorial scene this
        // coroutine does not switch to Playing here.
        if (Application.loadedLevelName != "scene_tuto_micro")
        {
            if (ColorWarState.CurrentBonus == null || ColorWarState.CurrentBonus.BonusType != ColorWarState.ColorWarBonus.MoreSoldiers)
            {
                State = GameState.Playing;
            }
        }

        // Stop animation camera
        CameraFade.StartAlphaFade(Color.black, true, 0.05f, 0, null);

        if (rootVersus != null)
        {
            Destroy(rootVersus);
        }

        // Pinch au chargement du tuto
        if (GameTools.Player != null && GameTools.Player.TutorialStep == 17 && GlobalsVariables.DividEnable)
        {
            // Cinematic during the divide tutorial keeps Update's Playing branch and the
            // end-of-game methods idle.
            State = GameState.Cinematic;

            yield return StartCoroutine(ShowDivideTuto());

            State = GameState.Playing;
        }

        yield return new WaitForSeconds(1);

        if (ColorWarState.CurrentBonus != null && ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.MoreSoldiers)
        {
            // MoreSoldiers: after an extra second, three units are created at the squad's centre
            // with offsets 2 units behind it, merged into squad 0, and the centre of mass is
            // recomputed before play begins.
            yield return new WaitForSeconds(1);

            // Spawn three squads
            List<Vector3> formations = new List<Vector3>();
            formations.Add(new Vector3(2, 0, -4));
            formations.Add(new Vector3(0, 0, -4));
            formations.Add(new Vector3(-2, 0, -4));
            
            // Clone units
            Squad squad = SoldiersManager.Instance.GetSquad(0);
			
            Squad newSquad = SoldiersManager.Instance.CreateASquadOf(null, 0, squad.CenterOfMass, formations,1, false, string.Empty, false, false, true, true);

            SoldiersManager.Instance.MergeSquads(newSquad, squad, false);
            squad.ComputeCenterOfMass();

            AudioController.Play("Gui_Bonus_AddSoldiers_Spawn");

            yield return new WaitForSeconds(1);

            State = GameState.Playing;
        }

        // Set the first spoon direction
        if (Application.loadedLevelName != "scene_tuto_micro")
        {
            // Sets the starting direction order, except in the tutorial scene.
            GoAction.CreateGo(CommonLoader.Instance.InitialDirection);
        }

        // Analytics send attack start for controls
        if (GameTools.Player != null && GameTools.Player.TutorialStep == 8)
        {
            // Tutorial step 8 reports the first training attack with target colour and mercenary;
            // every other attack uses the plain start event.
            Analytics.Instance.FirstTrainingAttackStart(true, LevelAttack.PlayerToAttack.ColorID, MercenariesManager.MercenarySelected);
        }
        else
        {
            Analytics.Instance.AttackStart(true);
        }

        // Succes for test boss
        if (Application.loadedLevelName.Contains("Boss") && BossModeActive == BossModeState.Test)
        {
            // Only on Boss scenes in Test mode.
            SuccesManager.Instance.AddVarData("AP039", 1);
        }
    }

    public IEnumerator PostInitialize()
    {
        // Runs the map preview only at tutorial step 8; otherwise the coroutine ends at once, so a
        // caller yielding on it does not wait.
        if (GameTools.Player != null && GameTools.Player.TutorialStep == 8)
        {
            yield return StartCoroutine(TutorialPreview());
        }
    }

    private IEnumerator CheckStartWithAMercenary()
    {
        // Waits 5 seconds before checking for a mercenary; SetVictory later writes 2 to the same
        // AP004 key when a mercenary is present.
        yield return new WaitForSeconds(5f); // Wait for mercenaries to establish

        if (MercenariesManager.GetCurrentMercenary() != null)
        {
            SuccesManager.Instance.SetVarData("AP004", 1, false);
        }
    }

    /// <summary>
    /// Shows the tutorial preview for the map (first time you attack, the camera will move to show 
    /// important aspects of the map)
    /// </summary>
    private IEnumerator TutorialPreview()
    {
        // Sets Cinematic and does not restore it.
        State = GameState.Cinematic;
        Vector3 minePosition = Vector3.zero;

        GameObject terrainParent = GameObject.Find("terrainsParent");
        // Targets the first instantiated Bomb child; without one the camera goes to the world
        // origin.
        Transform FirstBomb = terrainParent.transform.FindChild("Bomb(Clone)");
        if (FirstBomb != null)
        {
            minePosition = FirstBomb.position;
        }

        // Collect key points
        UI.Instance.MoveDuration = 0.01f;
        UI.Instance.InitialiseCameraMovement();
        UI.Instance.CameraForcedPosition = minePosition;
        UI.Instance.ForceCameraPosition = true;

        yield return new WaitForSeconds(5);

        // Reinit movements
        UI.Instance.MoveDuration = 4f;
        UI.Instance.InitialiseCameraMovement();

        UI.Instance.CameraForcedPosition = SoldiersManager.Instance.GetSquad(0, 0).CenterOfMass;
    }

    /// <summary>
    /// Starts the assault timer and the game history
    /// </summary>
    private void Start()
    {
        // Start runs after Awake, so the assault clock starts once the level object is live.
        m_timeStartAssault = Time.time;
        StartCoroutine(ActivateGauge());

        // Opens a fresh history for this attack; IsDefendingCircle later reads its actions, and
        // the end-of-game methods close it.
        GameHistoriesManager.Instance.CreateNewHistory();
        GameHistoriesManager.Instance.AddMercenarySet(MercenariesManager.MercenarySelected);

        if (BossModeActive == BossModeState.Fight)
        {
            GameHistoriesManager.Instance.AddHasBoss();
        }
    }

    /// <summary>
    /// Wait for UI to initialize and then activate the gauge
    /// </summary>
    /// <returns></returns>
    private IEnumerator ActivateGauge()
    {
        // Polls every 0.1 s until the texture work is done, because the reserve UI is set up only
        // after that.
        while (!TexturesModifier.IsDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Activate reserve elements
        GameObject reserveManager = GameObject.Find("reserveManager");
        reserveManager.GetComponent<ReserveManager>().ActiveReserve(true);
        // Turning the parent panel off and back on across one frame makes the reserve widgets
        // redraw.
        GameObject panel = reserveManager.GetComponentInParent<UIPanel>().gameObject;
        panel.SetActive(false);
        yield return new WaitForEndOfFrame();
        panel.SetActive(true);

        // Force refresh of the sprites
        yield return new WaitForSeconds(1);
        GameObject reserve = GameObject.Find("Reserve2");
        if (reserve != null)
        {
            UISprite spriteReserve = reserve.GetComponent<UISprite>();
            string reserveName = spriteReserve.spriteName;
            // Clearing and then restoring the sprite name makes the sprite reload its image.
            spriteReserve.spriteName = string.Empty;
            spriteReserve.spriteName = reserveName;
        }

        // Requests a gauge redraw for the next Playing frame.
        m_needRefreshReserve = true;
    }

    /// <summary>
    /// unity method called every frame
    /// </summary>
    void Update()
    {
        if (ScoringLevel.LocalCurrentSolidier < 4 && !m_playingLooseMusic)
        {
            m_playingLooseMusic = true;
        }

        // Remove pause for macro tuto
        if (Application.loadedLevelName == "scene_tuto_micro" || (GameTools.Player != null && GameTools.Player.TutorialStep <= 12))
        {
            // In the tutorial (scene or step up to 12) the pause button is hidden each frame;
            // GameObject.Find only returns active objects, so once hidden it is no longer found.
            GameObject buttonPause = GameObject.Find("Pause");
            if (buttonPause != null)
            {
                buttonPause.SetActive(false);
            }
        }

        if (State == GameState.Playing)
        {
            // verify if user have attacked to send datas.
            if (m_tmpSoldierKillCount > 0)
            {
                // The countdown runs only while kills are pending, so with no new kills nothing is
                // sent.
                m_sendSuccesInfoTimer -= Time.deltaTime;
            }
            if (m_sendSuccesInfoTimer < 0)
            {
                PushLocalInfoToSucces();
            }

            // Update the reserve bar
            if (m_needRefreshReserve)
            {
                UpdateGaugeSprite();
                m_needRefreshReserve = false;
            }

            // Current squad automatically changed
            if (SoldiersManager.Instance.CurrentSquad != null && SoldiersManager.Instance.CurrentSquad.Count == 0)
            {
                SoldiersManager.Instance.SelectSquad(SoldiersManager.Instance.GetSquad(0, 0));
            }            

            // Game Over
            if (SoldiersManager.Instance.CurrentSquad == null)
            {
                // Only reached while Playing; SetGameOver, called inside GameOver, changes State,
                // so later frames skip this branch.
                GameOver();
            }
        }
    }

    private void PushLocalInfoToSucces()
    {
        // Sends the batched kill count to both the achievement and the daily quest systems, then
        // restarts the 20 second countdown.
        SuccesManager.Instance.AddVarData("AA003", m_tmpSoldierKillCount, false, true);
        DailyQuestSingleton.Instance.PushDailyQuest("M1001", m_tmpSoldierKillCount);

        m_tmpSoldierKillCount = 0;
        m_sendSuccesInfoTimer = 20;
    }

    private void PushInfoToSucces()
    {  
        // Flushes pending kills first, even when there are none, so the database push includes
        // them.
        PushLocalInfoToSucces();

        // send succes and daily quest data.
        SuccesManager.Instance.PushToDataBase();

        // no need to send the SoldierKilled data. it's send just before.
    }

    /// <summary>
    /// Loads a level after the given time
    /// </summary>
    /// <param name="level">Level to load</param>
    /// <param name="time">Time to wait before loading level</param>
    /// <returns>Coroutine obj</returns>
    private IEnumerator LoadLevelGiveUp(string level, float time)
    {
        // Waits the given time, then a 1 second fade: GiveUp's call means 6 + 1 = 7 seconds before
        // the load.
        yield return new WaitForSeconds(time);

        CameraFade.StartAlphaFade(Color.black, false, 1, 0, null);

        yield return new WaitForSeconds(1); // Wait for animation

        SceneManager.ForcedAwake = true;

        LoadingScreen.LoadLevel(level);
    }

    public void GiveUp()
    {
        SuccesManager.Instance.SetVarData("AP016", 1, false);

        // SetGameOver does nothing unless State is Playing, but the level load below is scheduled
        // either way.
        SetGameOver();
        ColorTool.SetColorForCreationMap();

        StartCoroutine(LoadLevelGiveUp("CreationMap", 6f));
    }

    private IEnumerator ShowDivideTuto()
    {
        // Waits 2.5 s, then adds the Pinch scene; its objects are looked up by name 1 s later.
        yield return new WaitForSeconds(2.5f);

        Application.LoadLevelAdditive("Pinch");

        yield return new WaitForSeconds(1f);

        UILabel lbl = GameObject.Find("TutoTxt").GetComponent<UILabel>();
        GameObject blackGo = GameObject.Find("BlackBG");
        TweenAlpha.Begin(blackGo, 0.2f, 1);
        lbl.OriginalText = "Tuto_59";

        GameObject root = GameObject.Find("HandRoot");

        PauseButtonValider pauseValider = root.transform.Find("Camera/Panel/bottom/container/button").GetComponent<PauseButtonValider>();
        pauseValider.LabelToWrite = lbl;
        pauseValider.TutoTextPages.Add("Tuto_60");
        pauseValider.TutoTextPages.Add("Tuto_61");
        pauseValider.PauseMethod = pauseValider.TutoMicroDisableMethod;

        // Moves the tutorial on to step 18 before pausing.
        GameTools.Player.TutorialStep = 18;

        // Pausing drops timeScale to 0 after 0.1 s, so the scaled 1 second wait below only
        // finishes once the tutorial unpauses.
        TutoPause = true;

        yield return new WaitForSeconds(1);


        GameObject pinchQuit = GameObject.Find("QuitPinch");

        if (pinchQuit != null && pinchQuit.collider != null)
            pinchQuit.collider.enabled = !TutoPause;

        yield return StartCoroutine(WaitForPinch());
    }

    private IEnumerator WaitForPinch()
    {
        GameObject pinchRoot = GameObject.Find("PinchRoot");

        // Polls every 0.1 s until PinchRoot is inactive or destroyed; if it was never found, the
        // wait ends at once.
        while (pinchRoot != null && pinchRoot.activeInHierarchy)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// A different text will be showed, and the controls are not working (no spoons)
    /// </summary>
    private IEnumerator VerifyTutoMacroText()
    {
        // Only players at tutorial step 12 or below go on.
        if (GameTools.Player == null || (GameTools.Player != null && GameTools.Player.TutorialStep > 12))
        {
            yield break;
        }

        GameObject handRoot = GameObject.Find("HandRoot");
        UILabel lbl = GameObject.Find("TutoTxt").GetComponent<UILabel>();
        if (GameTools.Player != null && GameTools.Player.TutorialStep == 8)
        {
            // At step 8 the label is set, play waits 3 s, then pauses until the player dismisses
            // the tutorial, turns these audio categories down to volume 0 and advances to step 9.
            lbl.OriginalText = "Tuto_24";

            yield return new WaitForSeconds(3.0f);
            TutoPause = true;
            if (TutoPause)
            {
                while (TutoPause)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
            AudioController.SetCategoryVolume("musics", 0, 0f, true);
            AudioController.SetCategoryVolume("foleys", 0, 0f, true);
            AudioController.SetCategoryVolume("misc", 0, 0f,true);
            GameTools.Player.TutorialStep = 9;
        }
        if (GameTools.Player != null)
        {
            ScenesManager.LastScene = null;

            // The training colour is applied unless the step is now 9, which after this method
            // means the step 8 branch just ran.
            if (GameTools.Player.TutorialStep != 9)
            {
                GameTools.Player.Color = ColorTool.GetColorForTraining(GameTools.Player.ColorID);
            }
        }
    }

    public void GameOver()
    {
        // Stop Music if there's power up
        PowerUpsManager.PlayingPowerUpMusic = 0;
        // Power-up music is stopped before the Playing check, so this and the analytics run on
        // every call.
        AudioController.Stop("Misc_Special_PowerUp_End");

        GameEnded = true;

        // Tuto Analytics - Lose
        SendTutoGameAnalytics(false);

        if (State != GameState.Playing)
        {
            return;
        }

        // SetGameOver changes State, so Update stops calling GameOver after this frame.
        SetGameOver();

        // Keep track of boss life for achievements
        if (BossModeActive == BossModeState.Fight || BossModeActive == BossModeState.Challenge)
        {
            GameObject bossRender = GameObject.FindGameObjectWithTag("BossRender");

            if (bossRender != null)
            {
                BossGenericMonoBehavior boss = bossRender.GetComponent<BossGenericMonoBehavior>();

                if (boss != null)
                {
                    // Achievement checks on the boss's remaining life fraction: 0.95 meets only
                    // the first threshold, 0.05 only the second, 0.5 neither.
                    float remainingLifePercent = boss.GetRemainingLifePercent();
                    Debug.Log("life Percent: " + remainingLifePercent);

                    // Keep track of damages to the boss
                    if (remainingLifePercent >= 0.9f)
                    {
                        SuccesManager.Instance.AddVarData("AA028", 1, false);
                    }

                    // Succes for boss 1PV
                    if (remainingLifePercent <= 0.1f)
                    {
                        SuccesManager.Instance.AddVarData("AA027", 1, false);
                    }
                }
            }
        }

        // Restart comes 3.5 s after a loss; SetVictory waits 5 s.
        StartCoroutine(Restart(3.5f));
    }

    public void SetGameOver()
    {
        if (State != GameState.Playing)
        {
            return;
        }

        // Assault duration
        ScoringLevel.AssaultDuration = (int)(Time.time - m_timeStartAssault);

        ScoringLevel.SetRank(true);
        CommonLoader.Instance.SetEndFade();

        Medal.DestroyMedals();

        GameHistoriesManager.Instance.AddAttackerGameOver();
        GameHistoriesManager.Instance.StopHistory();

        SoldiersManager.Instance.RemoveAllBubble();

        // State changes here, so repeated calls return at the guard above.
        State = GameState.GameOver;


        PushInfoToSucces();

        AttackState.Instance.Victory = false;

        UI.Instance.GameOver.SetActive(true);
        // The GameOver banner pops in, and ClearUIFeedback fades it out after 3 seconds.
        GenericTool.TweenScaleBump(UI.Instance.GameOver, 2.2f * Vector3.one, 0.2f, 1.2f, 0.9f);
        StartCoroutine(ClearUIFeedback(UI.Instance.GameOver));

        ScoringLevel.Win = false;

        // Jingle
        AudioController.Play("Mus_Jingle_Loose");
    }

    // Cheat for screenshot
    public void CheatVictory()
    {
        // Fills ScoringLevel with fixed reference and local values, then runs the normal victory
        // path; SetVictory returns unless State is Playing.
        Camera.main.orthographicSize = 32;
        float percentMedal = 1.5f;
        ScoringLevel.MedalReference = 100;
        ScoringLevel.LocalTotalSoldier = 100;
        ScoringLevel.ComboReference = 100;
        ScoringLevel.TimeReference = 300;

        ScoringLevel.LocalMedalCount = 150;
        ScoringLevel.LocalCurrentSolidier = 100;
        ScoringLevel.LocalComboCount = 150;

        SetVictory();
    }

    #region Boss Mode

    /// <summary>
    /// Display the warning if there is a boss
    /// </summary>
    public void SetWarning(bool active)
    {
        if (active)
        {
            // The warning takes the enemy colour from GameTools.EnemyColor.
            UI.Instance.Warning.GetComponent<BossWarning>().StartDisplay(GameTools.EnemyColor);
        }
        else
        {
            UI.Instance.Warning.GetComponent<BossWarning>().StopDisplay();
        }
    }

    #endregion BossMode

    #region Victory / Game Over

    /// <summary>
    /// Sends tutorial game analytics
    /// </summary>
    /// <param name="win">Whether or not the user won</param>
    private void SendTutoGameAnalytics(bool win)
    {
        // Only tutorial step 8 is reported; without map scoring data the rank is sent as Z with
        // value -1. LevelAttack.PlayerToAttack must not be null here.
        if (GameTools.Player != null && GameTools.Player.TutorialStep == 8)
        {
            string rankString = "Z";
            int rankValue = -1;
            if (ScoringLevel.MapScoringData != null)
            {
                int nextRankScore = 0;
                rankString = ScoringLevel.ComputeFinalRank(ScoringLevel.MapScoringData.TotalPoints, ref nextRankScore);
                rankValue = ScoringLevel.MapScoringData.TotalPoints;
            }

            Analytics.Instance.FirstTrainingAttackEnd(false,
                                                            LevelAttack.CurrentMapToAttackSelected,
                                                            CommonLoader.Instance.DifficultyIndex,
                                                            MercenariesManager.MercenarySelected,
                                                            LevelAttack.PlayerToAttack.ColorID,
                                                            win,
                                                            0,
                                                            ScoringLevel.LocalMedalCount,
                                                            0,
                                                            rankString,
                                                            LevelAttack.PlayerToAttack.Level,
                                                            LevelAttack.PlayerToAttack.Elo,
                                                            rankValue,
                                                            ScoringLevel.LocalMedalCount,
                                                            ScoringLevel.AssaultDuration,
                                                            ScoringLevel.LocalComboCount,
                                                            ScoringLevel.LocalCurrentSolidier,
                                                            ScoringLevel.LocalTotalSoldier);
        }
    }
    /// <summary>
    /// Victory
    /// </summary>
    public void SetVictory()
    {
        if (State != GameState.Playing)
        {
            return;
        }

        GameEnded = true;

        // Tuto Analytics - Win
        SendTutoGameAnalytics(true);

        // Stop Music if there's power up
        PowerUpsManager.PlayingPowerUpMusic = 0;
        // Blocks the logistic power-up once victory starts.
        PowerUpsManager.LockLogistic = true;
        AudioController.Stop("Misc_Special_PowerUp_End");
        if ((Rain.Instance != null))
        {
            Rain.Instance.StopRain();
        }
        CommonLoader.Instance.PlayFireworks();

        Medal.DestroyMedals();

        // State changes before the achievement push and history close, so a second call returns at
        // the guard.
        State = GameState.Victory;

        PushInfoToSucces();

        ScoringLevel.Win = true;

        GameHistoriesManager.Instance.AddAttackerVictory();
        GameHistoriesManager.Instance.StopHistory();

        UI.Instance.Victory.SetActive(true);
        GenericTool.TweenScaleBump(UI.Instance.Victory, 2.2f * Vector3.one, 0.2f, 1.2f, 0.9f);
        StartCoroutine(ClearUIFeedback(UI.Instance.Victory));

        if (ScoringLevel.Win)
        {
            int survivingSoldierCount = 0;
            // Adds soldiers across every squad of team 0; squads of 0 and 1 give a total of 1,
            // which counts as the last-survivor case.
            foreach (Squad squad in SoldiersManager.Instance.GetSquads(0))
            {
                survivingSoldierCount += squad.Count;
            }

            if (survivingSoldierCount == 1)
            {
                SuccesManager.Instance.CallVerifySucces("AA009", 1, false);
            }

        }

        // Assault duration
        ScoringLevel.AssaultDuration = (int)(Time.time - m_timeStartAssault);

        ScoringLevel.SetRank(true);

        // Victory
        AttackState.Instance.Victory = true;

        // Succes this mercenary goodness
        Mercenary merc = SoldiersManager.Instance.GetCurrentMercenary();
        // A mercenary still present at victory raises AP004 to 2; CheckStartWithAMercenary writes
        // 1 earlier in the level.
        if (merc != null)
        {
            // Succes this mercenary goodness
            SuccesManager.Instance.SetVarData("AP004", 2, false);
        }

        TutoSkip.SkipEnabled = false;

        // Restart comes 5 s after a win, against 3.5 s after a loss.
        StartCoroutine(Restart(5));

        // Victory sounds
        AudioController.Play("Bark_Ply_Victory_Rnd");
        AudioController.Play("Mus_Jingle_Win");
    }

    public void SetTutoVictory()
    {
        if (State != GameState.Playing)
        {
            return;
        }

        // Lighter than SetVictory: no achievement push, no Restart and no victory history event,
        // and it grants a fixed 7 medals through ScoringLevel.MedalToAdd.
        LevelCreation.ShowFade = true;
        State = GameState.Victory;
        ScoringLevel.Win = true;

        GameHistoriesManager.Instance.StopHistory();

        ScoringLevel.MedalToAdd = 7;
        TutoSkip.SkipEnabled = false;

        // Victory sounds
        AudioController.Play("Bark_Ply_Victory_Rnd");
        AudioController.Play("Mus_Jingle_Win");
    }

    public IEnumerator ClearUIFeedback(GameObject obj)
    {
        // The top anchors are hidden at once, even when obj is null.
        UI.Instance.AnchorTopLeft.SetActive(false);
        UI.Instance.AnchorTopRight.SetActive(false);

        if (obj != null)
        {
            // Scaled waits: the banner stays 3 s, then it and each UISprite child fade over 0.5 s
            // before being deactivated.
            yield return new WaitForSeconds(3.0f);

            TweenAlpha.Begin(obj, 0.5f, 0);
            foreach (var uiChild in obj.GetComponentsInChildren<UISprite>())
            {
                TweenAlpha.Begin(uiChild.gameObject, 0.5f, 0);
            }

            yield return new WaitForSeconds(0.5f);

            obj.SetActive(false);
        }
    }

    public void LoadLoginScene()
    {
        GameObject hand= GameObject.Find("HandTutoUI");
        // Hides the tutorial hand, adds the Login scene on top, then fades out the score UI.
        hand.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Hide");
        Application.LoadLevelAdditive("Login");
        StartCoroutine(LoginScene_Coroutine());
    }

    private IEnumerator LoginScene_Coroutine()
    {
        // Wait for the login UI to float above the scoring
        yield return new WaitForSeconds(0.2f);

        // Set Alpha to 0 the UIs left and right
        foreach (var uiChild in UI.Instance.AnchorTopLeft.GetComponentsInChildren<UISprite>())
        {
            TweenAlpha.Begin(uiChild.gameObject, 0.3f, 0);
        }

        foreach (var uiChild in UI.Instance.AnchorTopRight.GetComponentsInChildren<UISprite>())
        {
            TweenAlpha.Begin(uiChild.gameObject, 0.3f, 0);
        }

        yield return new WaitForSeconds(0.3f);

        StartCoroutine(ClearUIFeedback(UI.Instance.Victory));
    }

    private IEnumerator Restart(float timer)
    {
        yield return new WaitForSeconds(timer);

        // The tutorial text coroutine finishes before pooled objects are cleared and a scene
        // loads.
        yield return StartCoroutine(VerifyTutoMacroText());

        PoolManager.Instance.Clear();

        if (Application.loadedLevelName == "scene_tuto_micro")
        {
            // In the tutorial scene, a loss reloads the same scene and a win goes to LevelAttack;
            // every other scene goes through OnFinishAttack.
            if (!ScoringLevel.Win)
            {
                Application.LoadLevel("scene_tuto_micro");
            }
            else
            {
                SceneManager.ForcedAwake = true;
                Application.LoadLevel("LevelAttack");
            }
        }
        else
        {
            // Deal the succes
            StartCoroutine(OnFinishAttack());
        }
    }

    private IEnumerator OnFinishAttack()
    {
        // Succes play his first assault
        if (GameTools.Player != null && GameTools.Player.TutorialStep > 9)
        {
            // Only players past tutorial step 9 get this increment.
            SuccesManager.Instance.AddVarData("AD012", 1, true);
        }

        SuccesManager.Instance.CallVerifySucces("AA000", 1, false);

        if (ScoringLevel.Win)
        {
            // Just attack rainman and rainbow
            if (BossModeActive == BossModeState.None || BossModeActive == BossModeState.Fight)
            {
                int BattleWon = SuccesManager.Instance.AddVarData("AA001", 1, false);

                // Consecutive victory
                int conscutivesVictory = SuccesManager.Instance.AddVarData("AA013", 1, false);

                DailyQuestSingleton.Instance.PushDailyQuest("M1028", 1);


                // Succes Heavy attack if in color war (because you have taken the risk to fight)
                if (LevelAttack.PlayerToAttack != null)
                {
                    SuccesManager.Instance.CheckAllColorAttacked(LevelAttack.PlayerToAttack.ColorID);
                }
            }

            // success discret'
            if (GlobalsVariables.Stealth == true)
            {
                DailyQuestSingleton.Instance.PushDailyQuest("M3010", 1);
                
            }

            // success remote sentiw'
            MercenariesManager.MercenaryInfos mercsInfo = MercenariesManager.GetCurrentMercenary();
            if (mercsInfo != null)
            {              	
            	 // Passes the current mercenary's Index to the quest.
            	 DailyQuestSingleton.Instance.SetSpecificInfo("M3011", mercsInfo.Index);
            }
           
            
        }
        else
        {
            SuccesManager.Instance.SetVarData("AA013", 0, false);
            DailyQuestSingleton.Instance.ResetQuest("M1028");
        }

        // Stay on the same scene if boss mode
        if (BossModeActive == BossModeState.Challenge || BossModeActive == BossModeState.Test)
        {
            if (!ScoringLevel.Win)
            {
                yield return Application.LoadLevelAdditiveAsync("BossRetry");
                yield break;
            }
        }
        else
        {
            if (GameTools.Player == null || GameTools.Player.TutorialStep > 9)
            {
                // Play scoring popup only once succes loaded
                SuccesManager.Instance.PauseSuccesOnly = true;

                yield return new WaitForSeconds(0.5f);

                if (ScoringLevel.Win)
                {		
			        SuccesManager.Instance.CheckNoteSucces(ScoringLevel.GetAllResults());
                    SuccesManager.Instance.CheckSubNoteSucces(ScoringLevel.GetDetailResult());
                }	

                yield return Application.LoadLevelAdditiveAsync("Scoring");

                FireWorksManager.Instance.Stop();
                yield break;
            }
        }

        // 2 s fade to black, then CreationMap loads.
        CameraFade.StartAlphaFade(Color.black, false, 2, 0.5f, null);

        yield return new WaitForSeconds(2);

        LoadingScreen.LoadLevel("CreationMap");
    }

    #endregion Victory / Game Over

    /// <summary>
    /// Bonuses add up: if SupportBoostOnEmergency were 50 and DefenseSupportBoost 20, a quantity of
    /// 1 at low soldier count inside a circle fight adds 1 × 1.7 = 1.7 to m_nbKills.
    /// </summary>
    public void AddGauge(float quantity, bool isSoldier = false) 
    {
        // Apply multiplier to quantity
        float percentBonus = 0;
        var soldierCount = SoldiersManager.Instance.GetTeamSoldierCount(0);

        if (soldierCount <= GlobalsVariables.SoldierEmergencyTreshold)
        {
            percentBonus += GlobalsVariables.SupportBoostOnEmergency/100.0f;
        }

        // Detect in which fight we are to apply the circle fight bonus
        bool inLastCircle = IsDefendingCircle();

        if (inLastCircle)
        {
            percentBonus += GlobalsVariables.DefenseSupportBoost/100.0f;
        }

        float multipliedQuantity = quantity * (1 + percentBonus);

        m_nbKills += multipliedQuantity;

        if (isSoldier) 
        {
            // Kills are counted from the raw quantity, so bonuses fill the gauge but do not
            // inflate the kill count.
            m_tmpSoldierKillCount += (int)(quantity / ReservePerKill);
        }

        // The sprite is redrawn on the next Playing frame rather than here.
        m_needRefreshReserve = true;
    }

    /// <summary>
    /// Returns whether or not the player is defending his circle (when capping opponent squads within his circle)
    /// </summary>
    /// <returns>True if defending the circle, false otherwise</returns>
    public bool IsDefendingCircle()
    {
        // Compares capture starts and ends in the current history: 3 starts and 2 ends means a
        // capture is still running and returns true. Requires the history opened in Start.
        int numCircleStart = 0;
        int numCircleEnd = 0;

        foreach (var action in GameHistoriesManager.Instance.GetCurentHistory().Actions)
        {
            if (action.ActionType == GameAction.GameActionType.CapturePointStart)
            {
                numCircleStart += 1;
            }
            if (action.ActionType == GameAction.GameActionType.CapturePointEnd)
            {
                numCircleEnd += 1;
            }
        }

        // Fight in progress if not defended or cap squad is coming in or out of circle
        return numCircleStart > numCircleEnd;
    }

    /// <summary>
    /// Uses the reserve to duplicate the current squad into more soldiers
    /// </summary>
    public bool UseReserve()
    {
        // Refuses while paused, below a full gauge of 10, or with no current squad or an empty
        // one; false means nothing was spent.
        if (GameplayPaused)
        {
            return false;
        }

        Squad current = SoldiersManager.Instance.CurrentSquad;

        if (GetCurrentGauge() < 10 || current == null || current.Count == 0)
        {
            return false;
        }

        if (ScoringLevel.LocalCurrentSolidier < 4)
        {
            m_playingLooseMusic = false;
        }

        
        // Spawns 10 soldiers plus the SoldierSupportBoost bonus.
        int reserveCount = 10 + GlobalsVariables.SoldierSupportBoost;

        GameHistoriesManager.Instance.AddGainSoldierAction(reserveCount);
        m_callReserveCount++;
        {
            SuccesManager.Instance.AddVarData("AA006", 1, false, true);

           
            // sucess with six reserve
            if (m_callReserveCount >= 5)
            {
                {
                   SuccesManager.Instance.CallVerifySucces("AA007", 5, false);
                }
            }
        }

        AudioController.Play("Gui_Bonus_Start");
        AudioController.Play("Mus_Jingle_Bonus_Start");

        // The whole gauge is spent, including any overflow up to ReservePercentMaxValue.
        m_nbKills = 0;
        m_needRefreshReserve = true;

        GameObject reserve = GameObject.Find("Reserve2");
        reserve.transform.Find("filled").gameObject.SetActive(false);


        // Add the number of soldiers to the score
        ScoringLevel.LocalTotalSoldier += reserveCount;
        ScoringLevel.LocalCurrentSolidier += reserveCount;

        Squad newSquad = SoldiersManager.Instance.CreateSquadOfAroundAnotherSquad(reserveCount, null, 0, current);

        bool colorConsumption = true;

        GameObject powerup = GameObject.Find("PowerUpConsumption");
        // With a PowerUpConsumption object present and ShootRateBoost on, colorConsumption stays
        // true only if less than ShootRateDuration is left and the power-up is not Logistic. For
        // example, 3 s left of a 5 s duration keeps it true and starts a new ShootFrequency
        // consumption; 6 s left makes it false.
        if (powerup != null && GlobalsVariables.ShootRateBoost == true)
        {
            float timeLeft = powerup.GetComponent<PowerUpConsumption>().GetTimeLeft();
            colorConsumption = timeLeft < GlobalsVariables.ShootRateDuration
                               && powerup.GetComponent<PowerUpConsumption>().GetPowerUpType() != PowerUpsManager.PowerUpsType.Logistic;
        }

        // When false, the new units copy the first unit's size and get the power-up animations, so
        // they match the squad already boosted.
        if (colorConsumption == false)
        {
            float sizeX = current.FirstUnit.UnitSizeX;
            float sizeY = current.FirstUnit.UnitSizeY;

            foreach (Unit u in newSquad.Units)
            {
                u.UnitSizeX = sizeX;
                u.UnitSizeY = sizeY;
            }

            PowerUpsManager.Instance.AddAnimations(newSquad);
        }
        // Invulnerability is copied before the merge so new soldiers match the squad.
        newSquad.Invulnerable = current.Invulnerable;
        newSquad.InvulnerableTuto = current.InvulnerableTuto;
        SoldiersManager.Instance.MergeSquads(newSquad, current);
        current.ComputeCenterOfMass();

        // A moving squad is sent again along UI.Instance.LastLine so the merged units follow the
        // same path.
        if (current.IsMoving())
        {
            SoldiersManager.Instance.MoveSquad(current, UI.Instance.LastLine);
        }

        if (colorConsumption == true && GlobalsVariables.ShootRateBoost == true)
        {
            PowerUpsManager.Instance.PowerUpConsumption(PowerUpsManager.PowerUpsType.ShootFrequency, GlobalsVariables.ShootRateDuration, PowerUpsManager.PowerUpsType.ShootFrequency, false);
        }
        return true;
    }

    /// <summary>
    /// Same spawn and merge steps as UseReserve for any squad and count, with no pause check and no
    /// gauge check or reset.
    /// </summary>
    public void AddSoldiers(Squad squad, int count)
    {
        GameHistoriesManager.Instance.AddGainSoldierAction(count);

        // Add the number of soldiers to the score
        ScoringLevel.LocalTotalSoldier += count;
        ScoringLevel.LocalCurrentSolidier += count;

        Squad newSquad = SoldiersManager.Instance.CreateSquadOfAroundAnotherSquad(count, null, 0, squad);

        bool colorConsumption = true;

        GameObject powerup = GameObject.Find("PowerUpConsumption");
        if (powerup != null && GlobalsVariables.ShootRateBoost == true)
        {
            float timeLeft = powerup.GetComponent<PowerUpConsumption>().GetTimeLeft();
            colorConsumption = timeLeft < GlobalsVariables.ShootRateDuration
                               && powerup.GetComponent<PowerUpConsumption>().GetPowerUpType() != PowerUpsManager.PowerUpsType.Logistic;
        }

        if (colorConsumption == false)
        {
            float sizeX = squad.FirstUnit.UnitSizeX;
            float sizeY = squad.FirstUnit.UnitSizeY;

            foreach (Unit u in newSquad.Units)
            {
                u.UnitSizeX = sizeX;
                u.UnitSizeY = sizeY;
            }

            PowerUpsManager.Instance.AddAnimations(newSquad);
        }
        newSquad.Invulnerable = squad.Invulnerable;
        newSquad.InvulnerableTuto = squad.InvulnerableTuto;
        SoldiersManager.Instance.MergeSquads(newSquad, squad);
        squad.ComputeCenterOfMass();

        // A moving squad is sent again along the last drawn line so the added units follow it.
        if (squad.IsMoving())
        {
            SoldiersManager.Instance.MoveSquad(squad, UI.Instance.LastLine);
        }

        if (colorConsumption == true && GlobalsVariables.ShootRateBoost == true)
        {
            PowerUpsManager.Instance.PowerUpConsumption(PowerUpsManager.PowerUpsType.ShootFrequency, GlobalsVariables.ShootRateDuration, PowerUpsManager.PowerUpsType.ShootFrequency, false);
        }
    }

    public int CurrentComboChain()
    {
        return m_currentChain;
    }

    /// <summary>
    /// Spawns medals or power ups and the combo number feedback when the kill chains
    /// Increments combo counter
    /// Resets the timer if the combo is still current
    /// </summary>
    /// <param name="leaderPosition">Squad position to spawn medal</param>
    public void SquadKilledToCombo(Vector3 leaderPosition)
    {
        // One more squad killed
        if (Time.time - m_lastKilledSquadTime <= TimeToCombo)
        {
            // The feedback goes 6 units offset in x and z from the leader, projected through the
            // main camera into the UI camera's world space with z zeroed.
            Vector3 posMedal = Camera.main.WorldToViewportPoint(leaderPosition + new Vector3(6, 0f, 6));
            posMedal.z = 0;
            posMedal = UI.Instance.CameraUI.ViewportToWorldPoint(posMedal);

            ScoringLevel.LocalComboCount++;
            m_currentChain++;

            if (m_currentChain >= 3)
            {
                AudioController.Play("Mus_Jingle_MegaCombo");
            }

            // Stores the highest number of squads in a chain so far, which is chain + 1.
            SuccesManager.Instance.SetVarData("AA005", Math.Max(SuccesManager.Instance.GetVarData("AA005"), m_currentChain + 1), false, true);

            // Indicator top left of the screen
            GameObject anchorTopLeftUI = GameObject.Find(("AnchorTopLeft"));
            if (anchorTopLeftUI == null)
            {
                // Returning here also skips the medal spawns and the m_lastKilledSquadTime update
                // below.
                return;
            }

            Transform anchorTopLeftTransform = anchorTopLeftUI.transform;
            Vector2 relativePositionComboModifer = new Vector2(110, -145 - 75 * (m_currentChain - 1));

            // Only chains 1 to 9 create a feedback object, since the array has 10 slots.
            if (m_currentChain < m_currentCombo.Length)
            {
                m_currentCombo[m_currentChain] = Instantiate(Resources.Load("Feedbacks/LeadCombo")) as GameObject;
                m_currentCombo[m_currentChain].transform.parent = m_medalsParent.transform;
                m_currentCombo[m_currentChain].transform.position = posMedal;
                m_currentCombo[m_currentChain].transform.localScale = Vector2.one;

                Vector3 localPos = m_currentCombo[m_currentChain].transform.localPosition;
                TweenPosition tween = TweenPosition.Begin(m_currentCombo[m_currentChain], 1.5f, localPos);
                tween.from = localPos;
                tween.to = localPos + new Vector3(0, 1f);
                tween.enabled = true;

                // Two keys are removed from the front of the curve before the custom keys go in:
                // position rises 0, 120, 175, 205 over 1.5 s.
                tween.animationCurve.RemoveKey(0);
                tween.animationCurve.RemoveKey(0);

                tween.animationCurve.AddKey(0.0f, 0);
                tween.animationCurve.AddKey(0.5f, 120);
                tween.animationCurve.AddKey(1f, 175);
                tween.animationCurve.AddKey(1.5f, 205);
                tween.ignoreTimeScale = false;

                TweenAlpha a = TweenAlpha.Begin(m_currentCombo[m_currentChain], 1f, 0);
                a.from = 0;
                a.to = 1;
                a.enabled = true;

                // Two keys are removed here as well; alpha holds at 1 until 0.4 s, then drops to 0
                // at 1 s.
                a.animationCurve.RemoveKey(0);
                a.animationCurve.RemoveKey(0);

                a.animationCurve.AddKey(0.0f, 1);
                a.animationCurve.AddKey(0.2f, 1);
                a.animationCurve.AddKey(0.4f, 1);
                a.animationCurve.AddKey(1f, 0);
                a.ignoreTimeScale = false;

                GameObject sprite = m_currentCombo[m_currentChain].transform.FindChild("LeadComboNumber").gameObject;

                if (sprite != null && sprite.GetComponentInChildren<UISprite>() != null)
                {
                    sprite.GetComponentInChildren<UISprite>().spriteName = "Combo_Number_" + m_currentChain;
                    sprite.transform.localPosition = new Vector3(20, 0, 0);
                }

                // Each earlier combo object's RemoveTimer is reset to TimeToCombo, so the whole
                // stack stays on screen while the chain lasts.
                for (int i = 1; i <= m_currentChain; i++)
                {
                    m_currentCombo[i].GetComponent<RemoveTimer>().Timer = TimeToCombo;
                }
            }

            // Random.Range with ints excludes the top value, giving 0 to 99. With DropChance 5 and
            // an upgrade of 1 that is a 5% drop per roll, or 10% when the bonus halves the range
            // to 50.
            int baseChance = 100;
            if (ColorWarState.HasSupportBonus(ColorWarState.ColorWarBonusSupport.PowerUpMore))
            {
                baseChance = 50;
            }

            // Rolls min(chain + 1, 5) times: chain 1 gives 2 drops, chain 4 or more gives 5.
            // SpawnPowerUp sets DroppedPowerUp, so one call spawns at most one power-up and the
            // remaining rolls become medals.
            for (int i = 0; i < Mathf.Min(m_currentChain + 1, 5); i++)
            {
                // Simulates a 1/100% chance
                if (UnityEngine.Random.Range(0, baseChance) < PowerUpsManager.Instance.DropChance * GlobalsVariables.PowerUpDropChanceUpgrade && CanSpawnPowerUp())
                {
                    SpawnPowerUp(leaderPosition);
                }
                else
                {
                    SpawnMedal(leaderPosition);
                }
            }
        }
        else
        {
            m_currentChain = 0;
        }

        m_lastKilledSquadTime = Time.time;
    }

    public bool CanSpawnPowerUp()
    {
        if (GameTools.Player == null)
        {
            return false;
        }

        // False with no player, once a power-up has dropped, in the tutorial scene, or when the
        // power-up tree has no nodes.
        return (!PowerUpsManager.Instance.DroppedPowerUp && Application.loadedLevelName != "scene_tuto_micro" && PowerUpsManager.Instance.PowerUpsTreeRef.Nodes.Count > 0);
    }

    public InGameCollectionCard SpawnCollectionCard(Vector3 leaderPosition)
    {
        // Placed 3 units back in x and z from the leader, then projected into UI space the same
        // way as medals.
        Vector3 collectionCardPosition = Camera.main.WorldToViewportPoint(leaderPosition - new Vector3(3f, 0f, 3f));
        collectionCardPosition.z = 0;
        collectionCardPosition = UI.Instance.CameraUI.ViewportToWorldPoint(collectionCardPosition);

        GameObject collectionCard = GameObjectExtension.Instantiate("Collection/CollectionCard", collectionCardPosition, Quaternion.identity);
        GenericTool.SetParentNGUI(collectionCard, m_medalsParent);

        return collectionCard.GetComponentInChildren<InGameCollectionCard>();
    }

    public PowerUp SpawnPowerUp(Vector3 leaderPosition, bool noRandom = false)
    {
        // Marking the drop first makes CanSpawnPowerUp refuse further power-ups.
        PowerUpsManager.Instance.DroppedPowerUp = true;

        Vector3 powerUpPosition = Camera.main.WorldToViewportPoint(leaderPosition - new Vector3(3f, 0f, 3f));
        powerUpPosition.z = 0;
        powerUpPosition = UI.Instance.CameraUI.ViewportToWorldPoint(powerUpPosition);

        GameObject powerUp = GameObjectExtension.Instantiate("PowerUp/NewPowerUp", powerUpPosition, Quaternion.identity);
        powerUp.GetComponent<PowerUp>().NoRandom = noRandom;
        GenericTool.SetParentNGUI(powerUp, m_medalsParent);

        return powerUp.GetComponent<PowerUp>();
    }

    private void SpawnMedal(Vector3 leaderPosition)
    {
        // Uses the same 6 unit offset as the combo feedback, so medals appear near the combo
        // number.
        Vector3 MedalPosition = Camera.main.WorldToViewportPoint(leaderPosition + new Vector3(6, 0, 6));
        MedalPosition.z = 0;
        MedalPosition = UI.Instance.CameraUI.ViewportToWorldPoint(MedalPosition);
        GameObject medal = GameObjectExtension.Instantiate("NewMedal", MedalPosition, Quaternion.identity);
        GenericTool.SetParentNGUI(medal, m_medalsParent);
    }

    /// <summary>
    /// Enables or disables the reserve item in NGUI
    /// </summary>
    /// <param name="enable">Whether or not enable</param>
    internal void EnableReserve(bool enable)
    {
        // Looks the reserve object up by name on every call.
        GameObject reserve = GameObject.Find("Reserve2");
        reserve.SetActive(enable);
    }

    #region Reserve Attack
    /// <summary>
    /// Gets the current gauge used for reserve attack
    /// </summary>
    /// <returns>Returns the current number of gauges available for reserve attack</returns>
    public int GetCurrentGauge()
    {
        // Whole steps, capped at 10: NbKills 7.6 with KillToNextStep 1 gives 7, 12 gives 10, and
        // 15 with KillToNextStep 2 gives 7.
        return Mathf.Min(10, (int)(Instance.NbKills / Instance.KillToNextStep));
    }

    /// <summary>
    /// Updates the reserve gauge sprite and handles the glowing indicator showing reserve is available
    /// </summary>
    private void UpdateGaugeSprite()
    {
        // No redraw while paused or after the game has ended.
        if (Instance.GameplayPaused || Instance.State == GameState.GameOver || Instance.State == GameState.Victory)
        {
            return;
        }

        // Avoid overflow
        m_nbKills = Mathf.Clamp(Instance.NbKills, 0, ReservePercentMaxValue * (Instance.KillToNextStep * 10));
        float fill = (m_nbKills / (Instance.KillToNextStep * 10));
        fill = Mathf.Clamp(fill, 0, ReservePercentMaxValue);

        // Compute the new frame
        int newGauge = Instance.GetCurrentGauge() + 1;

        // Update gauge sprite
        GameObject reserve = GameObject.Find("Reserve2");
        if (reserve == null)
        {
            return;
        }

        UISprite reserveSprite = reserve.GetComponent<UISprite>();
        reserveSprite.fillAmount = fill;

        // Enable animations and set the sprites
        if (newGauge == 11)
        {
            reserve.GetComponent<TweenScale>().enabled = true;
            reserve.transform.Find("filled").gameObject.SetActive(true);

            // The ready sound plays only when the gauge first reaches full, not on every redraw.
            if (m_lastGauge != newGauge)
            {
                AudioController.Play("Gui_Bonus_Ready");
            }
        }
        else
        {
            // Below full, the pulse stops and the scale is fixed at 1.5.
            reserve.transform.localScale = new Vector3(1.5f, 1.5f, 1);
            reserve.GetComponent<TweenScale>().enabled = false;
        }

        m_lastGauge = newGauge;
    }
    #endregion Reserve Attack

    public void SpawnPieces(Vector3 position, bool pillagingPiece, string animationName = "Spawn", bool StraightFall = false)
    {
        // The piece uses the same 6 unit offset as medals, but its parent is found by name on each
        // call rather than through m_medalsParent.
        Vector3 piecePosition = Camera.main.WorldToViewportPoint(position + new Vector3(6, 0, 6));
        piecePosition.z = 0;
        piecePosition = UI.Instance.CameraUI.ViewportToWorldPoint(piecePosition);

        GameObject medals = GameObject.Find("MedalsParent");
        GameObject piece = GameObjectExtension.Instantiate("MicroPiece", piecePosition, Quaternion.identity);
        piece.GetComponent<SpriteAnimable>().DefaultAnimation = animationName;
        piece.GetComponent<Piece>().StraightFall = StraightFall;
        piece.GetComponent<Piece>().IsPillagingPiece = pillagingPiece;
        GenericTool.SetParentNGUI(piece, medals);
    }

    public enum BossModeState
    {
        /// <summary>
        /// The default value, so s_bossModeActive starts as None until something sets it.
        /// </summary>
        None,
        Fight,
        Challenge,
        Test
    }

    public enum GameState
    {
        /// <summary>
        /// The first value, set in Awake; TransitionIn moves the level to Playing.
        /// </summary>
        Cinematic,
        Playing,
        GameOver,
        Victory
    }
}
