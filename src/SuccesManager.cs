/*
 * Keeps the game's achievement list, tracks the integer counters that drive each achievement,
 * unlocks achievements when a counter reaches its step threshold and syncs progress with the
 * server. Awake builds the list from semicolon-separated CSV assets, and ReadDescription then
 * restores saved state from the player's JSON description and enables per-frame processing.
 * Counter writes go through SetRemoteVar or AddRemoteVar, which update a pending map and a local
 * map and queue a verification. Update works through that queue one entry per frame, shows unlock
 * popups at 2.5 s intervals and pushes pending counters to the server 10 s after the last change.
 * Several Check methods turn gameplay results into counter writes or verifications.
 */
using System.Collections.Generic;
using static CommonLoader;
using SimpleJSON;
using System;
using Logger = DebugLogger.Logger;

public class SuccesManager : UnityEngine.MonoBehaviour
{
	public delegate void SuccesUnlockedAction(Success success);

	/// <summary>
	/// When true, Update never shows or refreshes the new-achievement badge.
	/// </summary>
	public static bool DisableSuccessPastille = false;

	public List<Success> Successes;

	public List<UnityEngine.TextAsset> CSVFiles;

	/// <summary>
	/// Receives each queued unlocked achievement from UpdateSuccesToShow; while it is null, the
	/// popup queue is not drained.
	/// </summary>
	public SuccesUnlockedAction SuccesListeners;

	[System.NonSerialized]
	[UnityEngine.HideInInspector]
	public bool NeedUpdateSuccesPastille;

	[System.NonSerialized]
	[UnityEngine.HideInInspector]
	public bool CanSaveSucces = true;

	[System.NonSerialized]
	[UnityEngine.HideInInspector]
	public bool SuccesSaveSucces;

	/// <summary>
	/// Set to true in Awake, so queued verifications and popups wait in Update until some caller
	/// clears it.
	/// </summary>
	public bool PauseSuccesOnly;

	/// <summary>
	/// Real time of the most recent counter change or save; every change moves it forward, so the
	/// save in Update runs only after 10 s without new changes.
	/// </summary>
	private float m_lastTimeSave;

	private bool m_initialised;

	/// <summary>
	/// Starts negative so the first queued popup can be shown on the first drained frame;
	/// afterwards it holds the time left before the next popup.
	/// </summary>
	private float m_showTimer = -1f;
	private List<Success> SuccesToShow;

	private List<int> SuccesCountPerType;
	private List<int> SuccesCountUnlockPerType;
	private bool m_needSave;
	private bool m_waitForSaveResult;
	/// <summary>
	/// Local copy of every achievement counter by ID, written through SetLocalVariable and
	/// serialized as local_variable.
	/// </summary>
	private Dictionary<string, int> SuccesVarDico;
	/// <summary>
	/// Counters changed since the last push, by ID; PushToDataBase copies them into SuccesVarDico,
	/// sends them and empties the map.
	/// </summary>
	private Dictionary<string, int> m_remoteSuccesVar = new Dictionary<string, int>();

	public static SuccesManager Instance = null;

	/// <summary>
	/// Raised by AddRemoteVar with the ID and the amount added, not the new total.
	/// </summary>
	public event System.Action<string, int> OnVarDataUpdated;

	/// <summary>
	/// Raised by SetRemoteVar with the ID and the absolute value written.
	/// </summary>
	public event System.Action<string, int> OnVarDataSet;

	/// <summary>
	/// Raised right before each periodic save in Update.
	/// </summary>
	public event System.Action OnVarFlush;

	public static event System.Action OnSuccessManagerInit;

	private void OnDestroy()
	{
	}

	public bool WaitForSaveResult
	{
		get
		{
			return m_waitForSaveResult;
		}
		set
		{
			m_waitForSaveResult = value;
			SuccesSaveSucces = false;
		}
	}

	private UnityEngine.GameObject m_succesPastille;

	private int m_initialisedSuccesPanelCount;

	public int InitialisedSuccesPanelCount
	{
		get
		{
			return m_initialisedSuccesPanelCount;
		}
		// Any assignment increments the count by one, and the assigned value is ignored;
		// ReadDescription resets it to zero.
		set
		{
			m_initialisedSuccesPanelCount++;
		}
	}

	/// <summary>
	/// The first instance becomes Instance and survives scene loads; any later instance destroys
	/// its own GameObject and builds nothing.
	/// </summary>
	private void Awake()
	{
		if (Instance != null)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
		else
		{
			PauseSuccesOnly = true;
			Instance = this;
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
			// The list is replaced before parsing, so achievements come only from the CSV assets,
			// appended in asset order.
			Instance.Successes = new List<Success>();
			foreach (UnityEngine.TextAsset CSVFile in CSVFiles)
			{
				CreateCellsFromCSV(CSVFile);
			}
			SuccesToShow = new List<Success>();
			SuccesVarDico = new Dictionary<string, int>();
			if (SuccesManager.OnSuccessManagerInit != null)
			{
				SuccesManager.OnSuccessManagerInit();
			}
		}
	}

	private string[][] m_cells;

	/// <summary>
	/// Splits the asset into rows on '\n' and cells on ';' into m_cells, then turns the grid into
	/// Success objects. Each row array is sized to the number of lines, so m_cells[0].Length equals
	/// the row count.
	/// </summary>
	public void CreateCellsFromCSV(UnityEngine.TextAsset CSVFile)
	{
		m_cells = null;
		string[] lines = CSVFile.text.Split('\n');
		m_cells = new string[lines.Length][];
		for (int i = 0; i < lines.Length; i++)
		{
			m_cells[i] = new string[lines.Length];
			for (int j = 0; j < lines[i].Split(';').Length; j++)
			{
				m_cells[i][j] = lines[i].Split(';')[j];
			}
		}
		BuildSucces();
	}

	/// <summary>
	/// Treats row 0 as a header. An achievement starts on a row whose first cell holds its ID, with
	/// category, step list and title in cells 1 to 3; the first cell of the next row may be
	/// "disable" or "cache". Step j uses row i + j: cell 4 is the description, cells 5 and 6 are
	/// slash-separated reward types and amounts, and cell 7 is the counter threshold.
	/// </summary>
	private void BuildSucces()
	{
		for (int i = 1; i < m_cells[0].Length; i++)
		{
			if (string.IsNullOrEmpty(m_cells[i][0]))
			{
				// Rows with an empty first cell, such as step rows after the second, are skipped
				// here.
				continue;
			}
			Success success = new Success();
			success.ID = m_cells[i][0];
			success.IsDisable = m_cells[i + 1][0] == "disable";
			success.IsHidden = m_cells[i + 1][0] == "cache";
			success.SetCategory(m_cells[i][1]);
			success.setSteps(m_cells[i][2]);
			success.Title = m_cells[i][3];
			success.Description = new List<string>();
			// TotalStepCount comes from setSteps above, so the step list must be parsed before the
			// step rows are read.
			for (int j = 0; j < success.TotalStepCount; j++)
			{
				success.Description.Add(m_cells[i + j][4]);
				string[] rewardTypes = m_cells[i + j][5].Split('/');
				string[] rewardAmounts = m_cells[i + j][6].Split('/');
				// When types and amounts differ in count, the step keeps its description but gets
				// no reward entries.
				if (rewardTypes.Length != rewardAmounts.Length)
				{
					continue;
				}
				// Appends one default per reward type to every per-step list: zero rewards, no
				// item, upgrade level 1 and counter threshold 1.
				for (int k = 0; k < rewardTypes.Length; k++)
				{
					success.SoftCurrencyReward.Add(new SafeInt(0));
					success.XPReward.Add(0);
					success.CardReward.Add(0);
					success.HardCurrencyReward.Add(0);
					success.ItemsRewardStepAmound.Add(0);
					success.ItemsRewardStep.Add(SpecialItem.None);
					success.ItemsRewardStep_upgrade.Add(1);
					success.VarStepData.Add(1);
				}
				// Example: types "SC/XP" with amounts "100/5" set the step's soft currency to 100
				// and its XP to 5; an amount that fails to parse counts as 0.
				for (int l = 0; l < rewardTypes.Length; l++)
				{
					int rewardAmount = 0;
					int.TryParse(rewardAmounts[l], out rewardAmount);
					if (rewardTypes[l].Trim() == "SC")
					{
						success.SoftCurrencyReward[j] = new SafeInt(rewardAmount);
					}
					if (rewardTypes[l].Trim() == "XP")
					{
						success.XPReward[j] = rewardAmount;
					}
					if (rewardTypes[l].Trim() == "S")
					{
						success.CardReward[j] = rewardAmount;
					}
					if (rewardTypes[l].Trim() == "HC")
					{
						success.HardCurrencyReward[j] = rewardAmount;
					}
					// Currency codes are trimmed and matched exactly, "Mine" and "Geyser" match
					// anywhere in the type, and the unit types below must match exactly with no
					// trimming; the number after the unit name sets ItemsRewardStep_upgrade.
					if (rewardTypes[l].Contains("Mine"))
					{
						success.ItemsRewardStepAmound[j] = rewardAmount;
						success.ItemsRewardStep[j] = SpecialItem.Bomb;
						success.ItemsRewardStep_upgrade[j] = 1;
					}
					if (rewardTypes[l].Contains("Geyser"))
					{
						success.ItemsRewardStepAmound[j] = rewardAmount;
						success.ItemsRewardStep[j] = SpecialItem.Geyser;
						success.ItemsRewardStep_upgrade[j] = 1;
					}
					if (rewardTypes[l] == "Pisteurs 1")
					{
						success.ItemsRewardStepAmound[j] = rewardAmount;
						success.ItemsRewardStep[j] = SpecialItem.Soldiers;
						success.ItemsRewardStep_upgrade[j] = 1;
					}
					if (rewardTypes[l] == "Pisteurs 2")
					{
						success.ItemsRewardStepAmound[j] = rewardAmount;
						success.ItemsRewardStep[j] = SpecialItem.Soldiers;
						success.ItemsRewardStep_upgrade[j] = 2;
					}
					if (rewardTypes[l] == "Pisteurs 3")
					{
						success.ItemsRewardStepAmound[j] = rewardAmount;
						success.ItemsRewardStep[j] = SpecialItem.Soldiers;
						success.ItemsRewardStep_upgrade[j] = 3;
					}
					if (rewardTypes[l] == "Tourelle 3")
					{
						success.ItemsRewardStepAmound[j] = rewardAmount;
						success.ItemsRewardStep[j] = SpecialItem.Turret;
						success.ItemsRewardStep_upgrade[j] = 3;
					}
					if (rewardTypes[l] == "Tank 1")
					{
						success.ItemsRewardStepAmound[j] = rewardAmount;
						success.ItemsRewardStep[j] = SpecialItem.Tank;
						success.ItemsRewardStep_upgrade[j] = 1;
					}
					if (rewardTypes[l] == "Tank 2")
					{
						success.ItemsRewardStepAmound[j] = rewardAmount;
						success.ItemsRewardStep[j] = SpecialItem.Tank;
						success.ItemsRewardStep_upgrade[j] = 2;
					}
					if (rewardTypes[l] == "Tank 3")
					{
						success.ItemsRewardStepAmound[j] = rewardAmount;
						success.ItemsRewardStep[j] = SpecialItem.Tank;
						success.ItemsRewardStep_upgrade[j] = 3;
					}
				}
				int stepVarValue = 0;
				// A missing or non-numeric cell 7 leaves the default threshold of 1.
				if (int.TryParse(m_cells[i + j][7], out stepVarValue))
				{
					success.VarStepData[j] = stepVarValue;
				}
			}
			Successes.Add(success);
			// Together with the loop increment, this moves two rows ahead, past the flag row;
			// further step rows are skipped by the empty-ID check.
			i++;
		}
	}

	/// <summary>
	/// Counts only Unlocked achievements; Completed ones are not included.
	/// </summary>
	public int UnlockedSuccesCount()
	{
		int unlockedCount = 0;
		foreach (Success success in Successes)
		{
			if (success.State == SuccesState.Unlocked)
			{
				unlockedCount++;
			}
		}
		return unlockedCount;
	}

	/// <summary>
	/// Returns Attack as soon as an unlocked Attack achievement is found. Otherwise it returns the
	/// category of the last unlocked one in list order, or Attack when none is unlocked.
	/// </summary>
	public SuccesCat GetUnlockedInCategory()
	{
		SuccesCat result = SuccesCat.Attack;
		foreach (Success success in Successes)
		{
			if (success.State == SuccesState.Unlocked)
			{
				result = success.Category;
				if (success.Category == SuccesCat.Attack)
				{
					return success.Category;
				}
			}
		}
		return result;
	}

	public bool HasUnlockedInCategory(SuccesCat category)
	{
		foreach (Success success in Successes)
		{
			if (success.State == SuccesState.Unlocked && success.Category == category)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True while the gameplay singleton reports a pause or PauseSuccesOnly is set; Update then
	/// stops after the save and badge steps.
	/// </summary>
	private bool IsGamePaused()
	{
		return (ClassicGameplay.Instance != null && ClassicGameplay.Instance.GameplayPaused) || PauseSuccesOnly;
	}

	public void Update()
	{
		float timeSinceLastSave = UnityEngine.Time.realtimeSinceStartup - m_lastTimeSave;
		// Because every change resets m_lastTimeSave, this acts as a debounce: a counter changed
		// at 0 s and again at 8 s is saved at about 18 s.
		if (m_needSave && CanSaveSucces && timeSinceLastSave > 10f)
		{
			if (OnVarFlush != null)
			{
				OnVarFlush();
			}
			SaveSucces();
			m_needSave = false;
			m_lastTimeSave = UnityEngine.Time.realtimeSinceStartup;
		}
		// Runs only after more than one second since the level loaded. It first looks for an
		// existing badge and otherwise creates one under SuccesPastilleRoot, fading its sprites in
		// over 0.25 s.
		if (NeedUpdateSuccesPastille && !SuccesManager.DisableSuccessPastille && UnityEngine.Time.timeSinceLevelLoad > 1f)
		{
			if (m_succesPastille == null)
			{
				m_succesPastille = UnityEngine.GameObject.Find("newSuccesPastille");
			}
			if (m_succesPastille == null)
			{
				UnityEngine.GameObject pastilleRoot = UnityEngine.GameObject.Find("SuccesPastilleRoot");
				if (pastilleRoot != null)
				{
					m_succesPastille = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Feedbacks/newItemPastille")) as UnityEngine.GameObject;
					m_succesPastille.transform.parent = pastilleRoot.transform;
					m_succesPastille.transform.localPosition = UnityEngine.Vector3.zero;
					m_succesPastille.transform.localScale = UnityEngine.Vector3.one;
					m_succesPastille.transform.localRotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero);
					m_succesPastille.GetComponent<NewPastilleBehavior>().SetIconRotation(UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero));
					m_succesPastille.GetComponent<NewPastilleBehavior>().setNewIcon();
					UISprite[] componentsInChildren = m_succesPastille.GetComponentsInChildren<UISprite>();
					foreach (UISprite sprite in componentsInChildren)
					{
						sprite.alpha = 0f;
						TweenAlpha.Begin(sprite.gameObject, 0.25f, 1f);
					}
					NeedUpdateSuccesPastille = false;
				}
			}
			if (m_succesPastille != null)
			{
				// The badge is shown only while at least one achievement is in the Unlocked state.
				m_succesPastille.SetActive(UnlockedSuccesCount() > 0);
			}
		}
		// m_initialised becomes true in ReadDescription, so nothing below runs before saved
		// progress is loaded.
		if (!m_initialised || IsGamePaused())
		{
			return;
		}
		UpdateSuccesToShow();
		
		
		// Handles only the front queued verification per frame: the loop body removes entry 0 and
		// returns before the enumerator advances. Clear is reached only when the queue is already
		// empty.
		if (m_delayUnlockSucces != null)
		{
			foreach (KeyValuePair<string, int> delayedUnlock in m_delayUnlockSucces)
			{
				TryUnlockSucces(delayedUnlock.Key, delayedUnlock.Value, true);
				m_delayUnlockSucces.RemoveAt(0);
				m_needSave = true;
				m_lastTimeSave = UnityEngine.Time.realtimeSinceStartup;
				return;
			}
			m_delayUnlockSucces.Clear();
		}
		if (ClassicGameplay.Instance == null)
		{
			return;
		}
		if (LevelAttack.PlayerToAttack == null)
		{
			return;
		}

	}

	private void UpdateSuccesToShow()
	{
		// The timer keeps counting down while the queue is empty, so a popup queued long after the
		// last one is shown on the next drained frame.
		m_showTimer -= UnityEngine.Time.deltaTime;
		if (SuccesToShow == null || SuccesToShow.Count == 0)
		{
			return;
		}
		// Shows the front achievement and waits 2.5 s before the next one; with no listener, the
		// entry stays queued.
		if (m_showTimer < 0f)
		{
			Success success = SuccesToShow[0];
			if (SuccesListeners != null)
			{
				SuccesListeners(success);
				SuccesToShow.RemoveAt(0);
				m_showTimer = 2.5f;
			}
		}
	}

	public int SuccesToShowCount()
	{
		// Adds one while a popup's 2.5 s window is still running, so the count includes the popup
		// currently displayed.
		int showingCount = ((m_showTimer > 0f) ? 1 : 0);
		return SuccesToShow.Count + showingCount;
	}

	/// <summary>
	/// Ignores the call unless GameTools.IsVSMe() equals the flag.
	/// </summary>
	public void CallVerifySucces(string ID, int varValue, bool HappendVSMe)
	{
		if (GameTools.IsVSMe() != HappendVSMe)
		{
			return;
		}
		CallVerifySucces(ID, varValue);
	}

	/// <summary>
	/// In the scene_tuto_micro scene, and for ID AD017, the value is dropped and only the AD017
	/// unlock condition is rechecked. This also keeps CheckAttackedByAllColor from looping: its
	/// SetVarData on AD017 leads back here and then calls it with no color, which writes nothing.
	/// </summary>
	public void CallVerifySucces(string ID, int varValue)
	{
		if (UnityEngine.Application.loadedLevelName == "scene_tuto_micro" || ID == "AD017")
		{
			CheckAttackedByAllColor();
			return;
		}
		executeVerifySucces(ID, varValue);
	}

	/// <summary>
	/// Verification is deferred: the pair is queued and evaluated by Update, one per frame, once
	/// the manager is initialised and not paused.
	/// </summary>
	private void executeVerifySucces(string ID, int varValue)
	{
		NeedUpdateSuccesPastille = true;
		if (m_delayUnlockSucces == null)
		{
			m_delayUnlockSucces = new List<KeyValuePair<string, int>>();
		}
		m_delayUnlockSucces.Add(new KeyValuePair<string, int>(ID, varValue));
	}

	private List<KeyValuePair<string, int>> m_delayUnlockSucces;

	/// <summary>
	/// Unlocks only a Locked achievement whose counter is positive and at least its current step
	/// threshold. For example, a threshold of 2 and a counter of 3 unlocks, while a counter of 0
	/// never does. A save is scheduled even when the ID is unknown.
	/// </summary>
	private void TryUnlockSucces(string ID, int succesVar, bool needDatabaseSave)
	{
		m_needSave = true;
		m_lastTimeSave = UnityEngine.Time.realtimeSinceStartup;
		Success succesByID = GetSuccesByID(ID);
		if (succesByID == null)
		{
			return;
		}
		succesByID.NeedRefreshVisual = true;
		if (succesByID.State == SuccesState.Locked && succesVar >= succesByID.GetVarStep() && succesVar > 0)
		{
			UnlockSucces(ID, needDatabaseSave, true);
			succesByID.NeedRefreshVisual = true;
		}
	}

	/// <summary>
	/// Re-sends the local counter through SetRemoteVar so the achievement is included in the next
	/// push. This also queues another verification, which leaves an already unlocked achievement
	/// unchanged.
	/// </summary>
	public void NeedSaveSucces(Success succesToSave)
	{
		m_needSave = true;
		m_lastTimeSave = UnityEngine.Time.realtimeSinceStartup;
		if (!SuccesVarDico.ContainsKey(succesToSave.ID))
		{
			Logger.LogError("Success error ID : " + succesToSave.ID);
		}
		else
		{
			SetRemoteVar(succesToSave.ID, SuccesVarDico[succesToSave.ID]);
		}
	}

	private void ModifySucces(JSONArray successNodes)
	{
		NetworkWrapper.Instance.ModifySuccess(successNodes, SuccesSaveComplete);
	}

	private void SaveSucces()
	{
		if (GameTools.Player == null)
		{
			return;
		}
		PushToDataBase();
	}

	/// <summary>
	/// On an OK reply, adds the returned amount to ScoringLevel.PrismToAdd and unlocks each
	/// returned card in the player's collection.
	/// </summary>
	private void SuccesSaveComplete(HttpServiceJSONCall.ConnectionState state, JSONNode result)
	{
		// Assigning through the property clears SuccesSaveSucces before the result is known.
		WaitForSaveResult = false;
		SuccesSaveSucces = state.Status == HttpServiceJSONCall.ConnectionStateStatus.OK;
		if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.OK)
		{
			if (result["amount"] != null)
			{
				ScoringLevel.PrismToAdd += result["amount"].AsInt;
			}
			JSONArray asArray = result["cards"].AsArray;
			foreach (JSONNode card in asArray)
			{
				int itemId = card["item_id"].AsInt;
				int cardId = card["card_id"].AsInt;
				GameTools.Player.Collection.UnlockSpecificCard(itemId, cardId, true);
			}
		}
	}

	/// <summary>
	/// Marks the achievement Unlocked, optionally schedules a save and queues a popup. The
	/// analytics key is the ID followed by the current step, so AA008 at step 0 gives AA0080; the
	/// first-achievement event is used while the player is at tutorial step 9.
	/// </summary>
	private void UnlockSucces(string succesID, bool needDatabaseSave, bool showPopup)
	{
		NeedUpdateSuccesPastille = true;
		Success succesByID = GetSuccesByID(succesID);
		succesByID.State = SuccesState.Unlocked;
		if (needDatabaseSave)
		{
			NeedSaveSucces(succesByID);
		}
		if (showPopup)
		{
			SuccesToShow.Add(succesByID);
		}
		if (GameTools.Player != null && GameTools.Player.TutorialStep == 9)
		{
			Analytics.Instance.FirstAchievementUnlock(succesID + succesByID.CurrentStep);
		}
		else
		{
			Analytics.Instance.AchievementSuccess(succesID + succesByID.CurrentStep);
		}
	}

	public string GetAllSuccesString()
	{
		return GetAllSuccesNode().ToString();
	}

	/// <summary>
	/// Builds a JSON array named success with one entry per achievement, each wrapping that
	/// achievement's node under its ID; every achievement is serialized, not only changed ones.
	/// </summary>
	public JSONNode GetAllSuccesNode()
	{
		JSONArray successNodes = new JSONArray();
		successNodes.Name = "success";
		successNodes.AddBracket = true;
		successNodes.UniqueItem = true;
		foreach (Success success in Successes)
		{
			JSONClass successNode = SuccesToNode(success);
			JSONClass successEntry = new JSONClass();
			successEntry.RemoveBracket = true;
			successEntry.Add(success.ID, successNode);
			successNodes.Add(success.ID, successEntry);
		}
		return successNodes;
	}

	/// <summary>
	/// Encodes state as 0 for Locked or any other state, 1 for Unlocked and 2 for Completed; a
	/// counter missing from SuccesVarDico is written as 0.
	/// </summary>
	private JSONClass SuccesToNode(Success success)
	{
		int localVariable = 0;
		SuccesVarDico.TryGetValue(success.ID, out localVariable);
		int stateId = 0;
		if (success.State == SuccesState.Unlocked)
		{
			stateId = 1;
		}
		if (success.State == SuccesState.Completed)
		{
			stateId = 2;
		}
		return new JSONClass
		{
			{
				"current_step",
				new JSONData(success.CurrentStep)
			},
			{
				"state_id",
				new JSONData(stateId)
			},
			{
				"local_variable",
				new JSONData(localVariable)
			}
		};
	}

	public void SetVarData(string ID, int value, bool happendVSMe)
	{
		if (GameTools.IsVSMe() != happendVSMe)
		{
			return;
		}
		SetVarData(ID, value);
	}

	/// <summary>
	/// Does nothing without a player or in the scene_tuto_micro scene. Otherwise it overwrites the
	/// counter, queues its verification and schedules a save.
	/// </summary>
	public void SetVarData(string ID, int value)
	{
		if (GameTools.Player == null)
		{
			return;
		}
		if (UnityEngine.Application.loadedLevelName == "scene_tuto_micro")
		{
			return;
		}
		SetRemoteVar(ID, value);
		m_needSave = true;
		m_lastTimeSave = UnityEngine.Time.realtimeSinceStartup;
	}

	/// <summary>
	/// With remoteValidation true, there is no player check, and the unlock is tried at once
	/// without flagging a database save, in addition to the verification that SetRemoteVar queues.
	/// </summary>
	public void SetVarData(string ID, int value, bool happendVSMe, bool remoteValidation)
	{
		if (!remoteValidation)
		{
			SetVarData(ID, value, happendVSMe);
		}
		else
		{
			if (GameTools.IsVSMe() != happendVSMe)
			{
				return;
			}
			if (UnityEngine.Application.loadedLevelName == "scene_tuto_micro")
			{
				return;
			}
			SetRemoteVar(ID, value);
			TryUnlockSucces(ID, value, false);
		}
	}

	/// <summary>
	/// For an unknown ID with a player present, seeds the counter at 0 through SetRemoteVar, which
	/// also adds it to the pending map, and logs an error; the result is 0 either way.
	/// </summary>
	public int GetVarData(string ID)
	{
		if (SuccesVarDico == null)
		{
			return 0;
		}
		if (SuccesVarDico.ContainsKey(ID))
		{
			return SuccesVarDico[ID];
		}
		if (GameTools.Player != null)
		{
			SetRemoteVar(ID, 0);
			Logger.LogError("Bad ID for SuccesVar: " + ID);
		}
		return 0;
	}

	public int AddVarData(string ID, int value, bool happendVSMe)
	{
		if (GameTools.IsVSMe() != happendVSMe)
		{
			return 0;
		}
		return AddVarData(ID, value);
	}

	public int AddVarData(string ID, int value)
	{
		if (UnityEngine.Application.loadedLevelName == "scene_tuto_micro")
		{
			return 0;
		}
		return AddRemoteVar(ID, value);
	}

	/// <summary>
	/// Both branches apply the IsVSMe and tutorial-scene checks before calling AddRemoteVar.
	/// </summary>
	public int AddVarData(string ID, int value, bool happendVSMe, bool remoteValidation)
	{
		if (!remoteValidation)
		{
			return AddVarData(ID, value, happendVSMe);
		}
		if (GameTools.IsVSMe() != happendVSMe)
		{
			return 0;
		}
		if (UnityEngine.Application.loadedLevelName == "scene_tuto_micro")
		{
			return 0;
		}
		return AddRemoteVar(ID, value);
	}

	/// <summary>
	/// Adds to the pending total if one exists, and otherwise starts from the local value. For
	/// example, local 4 plus 3 gives 7, and adding 2 before the next push gives 9. Returns the new
	/// total after queuing its verification.
	/// </summary>
	private int AddRemoteVar(string ID, int value)
	{
		if (this.OnVarDataUpdated != null)
		{
			this.OnVarDataUpdated(ID, value);
		}
		if (m_remoteSuccesVar.ContainsKey(ID))
		{
			m_remoteSuccesVar[ID] += value;
		}
		else
		{
			// For an ID not yet known, GetVarData seeds it in m_remoteSuccesVar through
			// SetRemoteVar before Add runs. Add then throws on the duplicate key, and the catch
			// adds the amount to the seeded 0.
			try
			{
				m_remoteSuccesVar.Add(ID, value + GetVarData(ID));
			}
			catch (Exception)
			{
				if (m_remoteSuccesVar.ContainsKey(ID))
				{
					m_remoteSuccesVar[ID] += value;
				}
			}
		}
		SetLocalVariable(ID, m_remoteSuccesVar[ID]);
		CallVerifySucces(ID, m_remoteSuccesVar[ID]);
		return m_remoteSuccesVar[ID];
	}

	/// <summary>
	/// Overwrites the pending value rather than adding to it, mirrors it into SuccesVarDico and
	/// queues a verification.
	/// </summary>
	private void SetRemoteVar(string ID, int value)
	{
		if (this.OnVarDataSet != null)
		{
			this.OnVarDataSet(ID, value);
		}
		if (m_remoteSuccesVar.ContainsKey(ID))
		{
			m_remoteSuccesVar[ID] = value;
		}
		else
		{
			m_remoteSuccesVar.Add(ID, value);
		}
		SetLocalVariable(ID, m_remoteSuccesVar[ID]);
		CallVerifySucces(ID, m_remoteSuccesVar[ID]);
	}

	private void SetLocalVariable(string ID, int value)
	{
		if (SuccesVarDico.ContainsKey(ID))
		{
			SuccesVarDico[ID] = value;
		}
		else
		{
			SuccesVarDico.Add(ID, value);
		}
	}

	/// <summary>
	/// Without pending counters, it returns unless forcePush is set. Each pending value is copied
	/// into SuccesVarDico first, so the serialized local_variable is current; IDs not in Successes
	/// are left out of the request but still cleared. The player's description is then rebuilt from
	/// every achievement.
	/// </summary>
	public void PushToDataBase(bool forcePush = false)
	{
		JSONArray successNodes = new JSONArray();
		successNodes.Name = "success";
		successNodes.AddBracket = true;
		successNodes.UniqueItem = true;
		// With forcePush and nothing pending, an empty array is sent and only the player's
		// description is rebuilt.
		if (m_remoteSuccesVar.Count == 0 && !forcePush)
		{
			return;
		}
		foreach (KeyValuePair<string, int> remoteVar in m_remoteSuccesVar)
		{
			SuccesVarDico[remoteVar.Key] = remoteVar.Value;
			Success success = GetSuccesByID(remoteVar.Key);
			if (success == null)
			{
				continue;
			}
			JSONClass successNode = SuccesToNode(success);
			JSONClass successEntry = new JSONClass();
			successEntry.RemoveBracket = true;
			successEntry.Add(remoteVar.Key, successNode);
			successNodes.Add(remoteVar.Key, successEntry);
		}
		ModifySucces(successNodes);
		if (GameTools.Player != null)
		{
			GameTools.Player.UnlockedSuccesDescription = GetAllSuccesString();
		}
		m_remoteSuccesVar.Clear();
	}

	/// <summary>
	/// Dereferences GameTools.Player and sets m_initialised, which Update requires. Slots 2c and
	/// 2c+1 of SuccesCountPerType hold the total and done step counts for category index c (Attack
	/// 0, Defence 1, Progress 2).
	/// </summary>
	public void ReadDescription()
	{
		m_initialisedSuccesPanelCount = 0;
		int completedAttackCount = 0;
		int completedDefenceCount = 0;
		int completedProgressCount = 0;
		List<int> countPerType = new List<int>();
		countPerType.Add(0);
		countPerType.Add(0);
		countPerType.Add(0);
		countPerType.Add(0);
		countPerType.Add(0);
		countPerType.Add(0);
		SuccesCountPerType = countPerType;
		SuccesVarDico = new Dictionary<string, int>();
		List<int> unlockCountPerType = new List<int>();
		unlockCountPerType.Add(0);
		unlockCountPerType.Add(0);
		unlockCountPerType.Add(0);
		unlockCountPerType.Add(0);
		unlockCountPerType.Add(0);
		unlockCountPerType.Add(0);
		SuccesCountUnlockPerType = unlockCountPerType;
		m_initialised = true;
		completedAttackCount = 0;
		completedDefenceCount = 0;
		completedProgressCount = 0;
		// A missing description, or the text "null", is replaced by one generated from the
		// in-memory achievements, so parsing below has input.
		if (GameTools.Player.UnlockedSuccesDescription == null || GameTools.Player.UnlockedSuccesDescription == "null")
		{
			PushToDataBase(true);
		}
		string description = GameTools.Player.UnlockedSuccesDescription;
		if (description == null)
		{
			PushToDataBase(true);
			description = GameTools.Player.UnlockedSuccesDescription;
		}
		JSONNode descriptionNode = JSON.Parse(description);
		if (descriptionNode == null)
		{
			PushToDataBase(true);
			description = GameTools.Player.UnlockedSuccesDescription;
			descriptionNode = JSON.Parse(description);
		}
		
		// Each child is keyed by achievement ID; unknown IDs and categories outside the three
		// indexed ones are skipped.
		foreach (KeyValuePair<string, JSONNode> successEntry in descriptionNode.ChildrenDict)
		{
			JSONNode successNode = successEntry.Value;
			Success succesByID = GetSuccesByID(successEntry.Key);
			if (succesByID == null)
			{
				continue;
			}
			int succesCatIndex = GetSuccesCatIndex(succesByID);
			if (succesCatIndex == -1)
			{
				continue;
			}
			SuccesCountPerType[2 * succesCatIndex] += succesByID.TotalStepCount;
			succesByID.CurrentStep = successNode["current_step"].AsInt;

			
			int stateId = successNode["state_id"].AsInt;
			// Completed counts all steps as done and forces CurrentStep to the total; Locked and
			// Unlocked count the saved CurrentStep.
			if (stateId == 2)
			{
				SuccesCountPerType[2 * succesCatIndex + 1] += succesByID.TotalStepCount;
				succesByID.CurrentStep = succesByID.TotalStepCount;
				succesByID.State = SuccesState.Completed;
				if (succesCatIndex == 0)
				{
					completedAttackCount++;
				}
				if (succesCatIndex == 1)
				{
					completedDefenceCount++;
				}
				if (succesCatIndex == 2)
				{
					completedProgressCount++;
				}
			}
			if (stateId == 0)
			{
				SuccesCountPerType[2 * succesCatIndex + 1] += succesByID.CurrentStep;
				succesByID.State = SuccesState.Locked;
			}
			if (stateId == 1)
			{
				SuccesCountPerType[2 * succesCatIndex + 1] += succesByID.CurrentStep;
				succesByID.State = SuccesState.Unlocked;
				NeedUpdateSuccesPastille = true;
			}
			int localVariable = successNode["local_variable"].AsInt;
			SuccesVarDico[succesByID.ID] = localVariable;
			// Restores the counter, then queues a verification so that a Locked achievement whose
			// saved counter already meets its threshold gets unlocked.
			CallVerifySucces(succesByID.ID, localVariable);
			succesByID.NeedRefreshVisual = true;
		}
		// The number of completed achievements per category is written to the AA099, AD099 and
		// AP099 counters.
		Instance.SetVarData("AA099", completedAttackCount);
		Instance.SetVarData("AD099", completedDefenceCount);
		Instance.SetVarData("AP099", completedProgressCount);
	}

	/// <summary>
	/// Returns done steps over total steps for the category; for example, 6 of 20 gives 0.3. The
	/// counts exist only after ReadDescription, and a category with no steps gives 0f/0f, which is
	/// NaN.
	/// </summary>
	public float GetCompletedSuccesRatio(SuccesCat category)
	{
		if (category == SuccesCat.Attack)
		{
			return (float)SuccesCountPerType[0 + 1] / (float)SuccesCountPerType[0 + 0];
		}
		if (category == SuccesCat.Defence)
		{
			return (float)SuccesCountPerType[2 + 1] / (float)SuccesCountPerType[2 + 0];
		}
		if (category == SuccesCat.Progress)
		{
			return (float)SuccesCountPerType[4 + 1] / (float)SuccesCountPerType[4 + 0];
		}
		return 0f;
	}

	/// <summary>
	/// Maps Attack, Defence and Progress to 0, 1 and 2, and null or any other category to -1.
	/// </summary>
	private int GetSuccesCatIndex(Success succes)
	{
		if (succes == null)
		{
			return -1;
		}
		if (succes.Category == SuccesCat.Attack)
		{
			return 0;
		}
		if (succes.Category == SuccesCat.Defence)
		{
			return 1;
		}
		if (succes.Category == SuccesCat.Progress)
		{
			return 2;
		}
		return -1;
	}

	/// <summary>
	/// Linear search by ID; logs an error and returns null when nothing matches.
	/// </summary>
	private Success GetSuccesByID(string succesID)
	{
		foreach (Success success in Successes)
		{
			if (success.ID == succesID)
			{
				return success;
			}
		}
		Logger.LogError("Can't find Succes: " + succesID);
		return null;
	}

	/// <summary>
	/// Scans every placed item on every area tile that has children. Bomb and geyser counts are
	/// checked per area: 8 bombs in one area report AD007 with 8, and 10 geysers report AD008 with
	/// 10. Distinct item types are collected across all areas; five or more report AD009 with 5,
	/// and the number of distinct trap types is written to AD006.
	/// </summary>
	public void SaveLevelHandler()
	{
		string itemsString = string.Empty;
		int areaIndex = -1;
		List<int> placedTypes = new List<int>();
		int trapItemCount = MacroItemInfos.Instance.GetitemCountInGroup(SalesGroups.TRAPS);
		int placedTrapTypeCount = 0;
		foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
		{
			int bombCount = 0;
			int geyserCount = 0;
			int dalleTrapCount = 0;
			int teslaCount = 0;
			areaIndex++;
			UnityEngine.GameObject pointsParent = area.PointsParent;
			for (int i = 0; i < area.Tiles.Count; i++)
			{
				TileMacro tileMacro = area.Tiles[i];
				if (tileMacro.transform.childCount == 0)
				{
					continue;
				}
				List<TileItem> items = tileMacro.GetItems();
				foreach (TileItem item in items)
				{
					if (item.ItemInfos.MicroItem == SpecialItem.Bomb)
					{
						bombCount++;
					}
					else if (item.ItemInfos.MicroItem == SpecialItem.Geyser)
					{
						geyserCount++;
					}
					else if (item.ItemInfos.MicroItem == SpecialItem.DalleTrap)
					{
						dalleTrapCount++;
					}
					else if (item.ItemInfos.MicroItem == SpecialItem.Tesla)
					{
						teslaCount++;
					}
					int number = item.ItemInfos.Index + 1;
					int typeIndex = GetTypeIndex(item.ItemInfos);
					// Type index 0 means an item kind not listed in GetTypeIndex, so it never
					// counts toward AD009 or AD006.
					if (typeIndex != 0 && !placedTypes.Contains(typeIndex))
					{
						placedTypes.Add(typeIndex);
						if (item.ItemInfos.Family == SalesGroups.TRAPS)
						{
							placedTrapTypeCount++;
						}
					}
					itemsString += NetworkWrapper.GetstringFromNumber(number);
				}
			}
			if (bombCount >= 8)
			{
				Instance.CallVerifySucces("AD007", 8);
			}
			if (geyserCount >= 10)
			{
				Instance.CallVerifySucces("AD008", 10);
			}
		}
		if (placedTypes.Count >= 5)
		{
			Instance.CallVerifySucces("AD009", 5);
		}
		Instance.SetVarData("AD006", placedTrapTypeCount);
	}

	/// <summary>
	/// Grades cascade: S queues AA008 with 3, 2 and 1; A queues 2 and 1 and pushes daily quest
	/// M1020; B queues 1; D queues AA011 with 1. All use the non-VS-me path.
	/// </summary>
	public void CheckNoteSucces(string results)
	{
		if (results == "S")
		{
			Instance.CallVerifySucces("AA008", 3, false);
		}
		if (results == "S" || results == "A")
		{
			Instance.CallVerifySucces("AA008", 2, false);
			DailyQuestSingleton.Instance.PushDailyQuest("M1020", 1);
		}
		if (results == "S" || results == "A" || results == "B")
		{
			Instance.CallVerifySucces("AA008", 1, false);
		}
		if (results == "D")
		{
			Instance.CallVerifySucces("AA011", 1, false);
		}
	}

	/// <summary>
	/// Needs exactly four grades; ABBA reports AP009, ACDC reports AP008 and DDDD reports AP017.
	/// </summary>
	public void CheckSubNoteSucces(List<string> allResults)
	{
		if (allResults.Count != 4)
		{
			return;
		}
		bool isAcdc = true;
		bool isAbba = true;
		bool isDddd = true;
		isAcdc &= allResults[0] == "A";
		isAcdc &= allResults[1] == "C";
		isAcdc &= allResults[2] == "D";
		isAcdc &= allResults[3] == "C";
		isAbba &= allResults[0] == "A";
		isAbba &= allResults[1] == "B";
		isAbba &= allResults[2] == "B";
		isAbba &= allResults[3] == "A";
		isDddd &= allResults[0] == "D";
		isDddd &= allResults[1] == "D";
		isDddd &= allResults[2] == "D";
		isDddd &= allResults[3] == "D";
		if (isAbba)
		{
			Instance.CallVerifySucces("AP009", 1);
		}
		if (isAcdc)
		{
			Instance.CallVerifySucces("AP008", 1);
		}
		if (isDddd)
		{
			Instance.CallVerifySucces("AP017", 1);
		}
	}

	/// <summary>
	/// AA014 is a six-bit mask with bit i for color i. It is decoded from the highest bit down, the
	/// opponent's and the player's colors are set, and the mask is rebuilt. Example: stored 5
	/// (colors 0 and 2), opponent 3 and player color 0 give 1 + 4 + 8 = 13. Both colors must be 0
	/// to 5, since they index a six-entry array.
	/// </summary>
	public void CheckAllColorAttacked(int OtherColor)
	{
		int varData = Instance.GetVarData("AA014");
		bool[] attackedColors = new bool[6];
		for (int i = 5; i > -1; i--)
		{
			int colorBit = (int)UnityEngine.Mathf.Pow(2f, i);
			if (varData >= colorBit)
			{
				attackedColors[i] = true;
				varData -= colorBit;
			}
			else
			{
				attackedColors[i] = false;
			}
		}
		attackedColors[OtherColor] = true;
		attackedColors[GameTools.Player.ColorID] = true;
		varData = 0;
		for (int j = 5; j > -1; j--)
		{
			int colorBit = (int)UnityEngine.Mathf.Pow(2f, j);
			if (attackedColors[j])
			{
				varData += colorBit;
			}
		}
		Instance.SetVarData("AA014", varData);
	}

	/// <summary>
	/// Uses the same six-bit color mask as CheckAllColorAttacked, kept in the AD014 counter.
	/// </summary>
	public void CheckWinAgainAllColor(int OtherColor)
	{
		int varData = Instance.GetVarData("AD014");
		bool[] beatenColors = new bool[6];
		for (int i = 5; i > -1; i--)
		{
			int colorBit = (int)UnityEngine.Mathf.Pow(2f, i);
			if (varData >= colorBit)
			{
				beatenColors[i] = true;
				varData -= colorBit;
			}
			else
			{
				beatenColors[i] = false;
			}
		}
		beatenColors[OtherColor] = true;
		beatenColors[GameTools.Player.ColorID] = true;
		varData = 0;
		for (int j = 5; j > -1; j--)
		{
			int colorBit = (int)UnityEngine.Mathf.Pow(2f, j);
			if (beatenColors[j])
			{
				varData += colorBit;
			}
		}
		Instance.SetVarData("AD014", varData);
	}

	/// <summary>
	/// AD017 packs eight 4-bit counters into the bytes of an int in BitConverter order: counter 2k
	/// is the low nibble of byte k, and counter 2k+1 is the high nibble. Negative stored values are
	/// treated as 0.
	/// </summary>
	public void CheckAttackedByAllColor(int OtherColor = -1)
	{
		int packedAttackCounts = UnityEngine.Mathf.Max(0, Instance.GetVarData("AD017"));
		byte[] bytes = BitConverter.GetBytes(packedAttackCounts);
		List<byte> attackCountPerColor = new List<byte>();
		for (int i = 0; i < 4; i++)
		{
			// Shifting left and back right inside a byte cast clears the high nibble, keeping only
			// the low four bits.
			byte lowNibble = (byte)(bytes[i] << 4);
			lowNibble = (byte)(lowNibble >> 4);
			attackCountPerColor.Add(lowNibble);
			attackCountPerColor.Add((byte)(bytes[i] >> 4));
		}
		// Each opponent color's count stops at 10.
		if (OtherColor >= 0 && attackCountPerColor[OtherColor] < 10)
		{
			attackCountPerColor[OtherColor]++;
		}
		
		// Takes the smallest count among the six colors other than the player's; when every one
		// has reached 10, a Locked AD017 is unlocked with a save and a popup.
		int minAttackCount = 99;
		for (int j = 0; j < 6; j++)
		{
			if (j != GameTools.Player.ColorID)
			{
				minAttackCount = UnityEngine.Mathf.Min((int)attackCountPerColor[j], minAttackCount);
			}
		}
		if (minAttackCount > 9 && GetSuccesByID("AD017").State == SuccesState.Locked)
		{
			UnlockSucces("AD017", true, true);
		}
		for (int k = 0; k < 4; k++)
		{
			// Repacks two counters per byte; for example, counters 2 and 5 give 2 + (5 << 4) = 82.
			bytes[k] = (byte)(attackCountPerColor[k * 2] + (attackCountPerColor[k * 2 + 1] << 4));
		}
		// Without a color, the count is only checked and never written, which is how
		// CallVerifySucces can call this for AD017.
		if (OtherColor >= 0)
		{
			Instance.SetVarData("AD017", BitConverter.ToInt32(bytes, 0));
		}
	}

	/// <summary>
	/// Empties only the local counters; pending changes and achievement states are kept.
	/// </summary>
	public void ClearDatas()
	{
		SuccesVarDico.Clear();
	}

	/// <summary>
	/// Clears pending changes, then sets every achievement to Locked at step 0 with counter 0,
	/// seeds a pending 0 for each ID so all are pushed, and saves the rebuilt description. IDs in
	/// Successes must be unique here, since Add throws on a repeated key.
	/// </summary>
	public void ResetSucces()
	{
		m_remoteSuccesVar.Clear();
		foreach (Success success in Successes)
		{
			success.CurrentStep = 0;
			success.State = SuccesState.Locked;
			if (SuccesVarDico.ContainsKey(success.ID))
			{
				SuccesVarDico[success.ID] = 0;
			}
			m_remoteSuccesVar.Add(success.ID, 0);
			SetVarData(success.ID, 0);
		}
		GameTools.Player.UnlockedSuccesDescription = GetAllSuccesString();
		PushToDataBase();
	}

	/// <summary>
	/// Zeros the counter and the matching achievement's CurrentStep and rebuilds the player's
	/// description; the state is left as is, and no push is made here.
	/// </summary>
	public void ResetSpecificSucces(string ID)
	{
		SetVarData(ID, 0);
		foreach (Success success in Successes)
		{
			int value = 0;
			SuccesVarDico.TryGetValue(success.ID, out value);
			if (success.ID == ID)
			{
				success.CurrentStep = 0;
			}
		}
		GameTools.Player.UnlockedSuccesDescription = GetAllSuccesString();
	}

	/// <summary>
	/// Numbers twelve item kinds from 1 to 12 for distinct-type counting; any other kind returns 0.
	/// </summary>
	private int GetTypeIndex(ItemInfos itemInfos)
	{
		if (itemInfos.MicroItem == SpecialItem.Bomb)
		{
			return 1;
		}
		if (itemInfos.MicroItem == SpecialItem.Geyser)
		{
			return 2;
		}
		if (itemInfos.MicroItem == SpecialItem.Soldiers)
		{
			return 3;
		}
		if (itemInfos.MicroItem == SpecialItem.Tank)
		{
			return 4;
		}
		if (itemInfos.MicroItem == SpecialItem.Turret)
		{
			return 5;
		}
		if (itemInfos.MicroItem == SpecialItem.Bunker)
		{
			return 6;
		}
		if (itemInfos.MicroItem == SpecialItem.Canon)
		{
			return 7;
		}
		if (itemInfos.MicroItem == SpecialItem.Ruche)
		{
			return 8;
		}
		if (itemInfos.MicroItem == SpecialItem.DalleTrap)
		{
			return 9;
		}
		if (itemInfos.MicroItem == SpecialItem.Tesla)
		{
			return 10;
		}
		if (itemInfos.MicroItem == SpecialItem.Turtle)
		{
			return 11;
		}
		if (itemInfos.MicroItem == SpecialItem.RotoTank)
		{
			return 12;
		}
		return 0;
	}
}
