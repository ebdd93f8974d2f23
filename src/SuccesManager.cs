using System.Collections.Generic;
using static CommonLoader;
using SimpleJSON;
using System;
using Logger = DebugLogger.Logger;

public class SuccesManager : UnityEngine.MonoBehaviour
{
	public delegate void SuccesUnlockedAction(Success success);

	public static bool DisableSuccessPastille = false;

	public List<Success> Successes;

	public List<UnityEngine.TextAsset> CSVFiles;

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

	public bool PauseSuccesOnly;

	private float m_lastTimeSave;

	private bool m_initialised;

	private float m_showTimer = -1f;
	private List<Success> SuccesToShow;

	private List<int> SuccesCountPerType;
	private List<int> SuccesCountUnlockPerType;
	private bool m_needSave;
	private bool m_waitForSaveResult;
	private Dictionary<string, int> SuccesVarDico;
	private Dictionary<string, int> m_remoteSuccesVar = new Dictionary<string, int>();

	public static SuccesManager Instance = null;

	public event System.Action<string, int> OnVarDataUpdated;

	public event System.Action<string, int> OnVarDataSet;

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
		set
		{
			m_initialisedSuccesPanelCount++;
		}
	}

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

	public void CreateCellsFromCSV(UnityEngine.TextAsset CSVFile)
	{
		m_cells = null;
		string[] array = CSVFile.text.Split('\n');
		m_cells = new string[array.Length][];
		for (int i = 0; i < array.Length; i++)
		{
			m_cells[i] = new string[array.Length];
			for (int j = 0; j < array[i].Split(';').Length; j++)
			{
				string text = array[i].Split(';')[j];
				m_cells[i][j] = text;
			}
		}
		BuildSucces();
	}

	private void BuildSucces()
	{
		for (int i = 1; i < m_cells[0].Length; i++)
		{
			if (string.IsNullOrEmpty(m_cells[i][0]))
			{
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
			for (int j = 0; j < success.TotalStepCount; j++)
			{
				success.Description.Add(m_cells[i + j][4]);
				string[] array = m_cells[i + j][5].Split('/');
				string[] array2 = m_cells[i + j][6].Split('/');
				if (array.Length != array2.Length)
				{
					continue;
				}
				for (int k = 0; k < array.Length; k++)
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
				for (int l = 0; l < array.Length; l++)
				{
					int result = 0;
					int.TryParse(array2[l], out result);
					if (array[l].Trim() == "SC")
					{
						success.SoftCurrencyReward[j] = new SafeInt(result);
					}
					if (array[l].Trim() == "XP")
					{
						success.XPReward[j] = result;
					}
					if (array[l].Trim() == "S")
					{
						success.CardReward[j] = result;
					}
					if (array[l].Trim() == "HC")
					{
						success.HardCurrencyReward[j] = result;
					}
					if (array[l].Contains("Mine"))
					{
						success.ItemsRewardStepAmound[j] = result;
						success.ItemsRewardStep[j] = SpecialItem.Bomb;
						success.ItemsRewardStep_upgrade[j] = 1;
					}
					if (array[l].Contains("Geyser"))
					{
						success.ItemsRewardStepAmound[j] = result;
						success.ItemsRewardStep[j] = SpecialItem.Geyser;
						success.ItemsRewardStep_upgrade[j] = 1;
					}
					if (array[l] == "Pisteurs 1")
					{
						success.ItemsRewardStepAmound[j] = result;
						success.ItemsRewardStep[j] = SpecialItem.Soldiers;
						success.ItemsRewardStep_upgrade[j] = 1;
					}
					if (array[l] == "Pisteurs 2")
					{
						success.ItemsRewardStepAmound[j] = result;
						success.ItemsRewardStep[j] = SpecialItem.Soldiers;
						success.ItemsRewardStep_upgrade[j] = 2;
					}
					if (array[l] == "Pisteurs 3")
					{
						success.ItemsRewardStepAmound[j] = result;
						success.ItemsRewardStep[j] = SpecialItem.Soldiers;
						success.ItemsRewardStep_upgrade[j] = 3;
					}
					if (array[l] == "Tourelle 3")
					{
						success.ItemsRewardStepAmound[j] = result;
						success.ItemsRewardStep[j] = SpecialItem.Turret;
						success.ItemsRewardStep_upgrade[j] = 3;
					}
					if (array[l] == "Tank 1")
					{
						success.ItemsRewardStepAmound[j] = result;
						success.ItemsRewardStep[j] = SpecialItem.Tank;
						success.ItemsRewardStep_upgrade[j] = 1;
					}
					if (array[l] == "Tank 2")
					{
						success.ItemsRewardStepAmound[j] = result;
						success.ItemsRewardStep[j] = SpecialItem.Tank;
						success.ItemsRewardStep_upgrade[j] = 2;
					}
					if (array[l] == "Tank 3")
					{
						success.ItemsRewardStepAmound[j] = result;
						success.ItemsRewardStep[j] = SpecialItem.Tank;
						success.ItemsRewardStep_upgrade[j] = 3;
					}
				}
				int result2 = 0;
				if (int.TryParse(m_cells[i + j][7], out result2))
				{
					success.VarStepData[j] = result2;
				}
			}
			Successes.Add(success);
			i++;
		}
	}

	public int UnlockedSuccesCount()
	{
		int num = 0;
		foreach (Success successe in Successes)
		{
			if (successe.State == SuccesState.Unlocked)
			{
				num++;
			}
		}
		return num;
	}

	public SuccesCat GetUnlockedInCategory()
	{
		SuccesCat result = SuccesCat.Attack;
		foreach (Success successe in Successes)
		{
			if (successe.State == SuccesState.Unlocked)
			{
				result = successe.Category;
				if (successe.Category == SuccesCat.Attack)
				{
					return successe.Category;
				}
			}
		}
		return result;
	}

	public bool HasUnlockedInCategory(SuccesCat category)
	{
		foreach (Success successe in Successes)
		{
			if (successe.State == SuccesState.Unlocked && successe.Category == category)
			{
				return true;
			}
		}
		return false;
	}

	private bool IsGamePaused()
	{
		return (ClassicGameplay.Instance != null && ClassicGameplay.Instance.GameplayPaused) || PauseSuccesOnly;
	}

	public void Update()
	{
		float num = UnityEngine.Time.realtimeSinceStartup - m_lastTimeSave;
		if (m_needSave && CanSaveSucces && num > 10f)
		{
			if (OnVarFlush != null)
			{
				OnVarFlush();
			}
			SaveSucces();
			m_needSave = false;
			m_lastTimeSave = UnityEngine.Time.realtimeSinceStartup;
		}
		if (NeedUpdateSuccesPastille && !SuccesManager.DisableSuccessPastille && UnityEngine.Time.timeSinceLevelLoad > 1f)
		{
			if (m_succesPastille == null)
			{
				m_succesPastille = UnityEngine.GameObject.Find("newSuccesPastille");
			}
			if (m_succesPastille == null)
			{
				UnityEngine.GameObject gameObject = UnityEngine.GameObject.Find("SuccesPastilleRoot");
				if (gameObject != null)
				{
					m_succesPastille = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Feedbacks/newItemPastille")) as UnityEngine.GameObject;
					m_succesPastille.transform.parent = gameObject.transform;
					m_succesPastille.transform.localPosition = UnityEngine.Vector3.zero;
					m_succesPastille.transform.localScale = UnityEngine.Vector3.one;
					m_succesPastille.transform.localRotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero);
					m_succesPastille.GetComponent<NewPastilleBehavior>().SetIconRotation(UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero));
					m_succesPastille.GetComponent<NewPastilleBehavior>().setNewIcon();
					UISprite[] componentsInChildren = m_succesPastille.GetComponentsInChildren<UISprite>();
					foreach (UISprite obj in componentsInChildren)
					{
						obj.alpha = 0f;
						TweenAlpha.Begin(obj.gameObject, 0.25f, 1f);
					}
					NeedUpdateSuccesPastille = false;
				}
			}
			if (m_succesPastille != null)
			{
				m_succesPastille.SetActive(UnlockedSuccesCount() > 0);
			}
		}
		if (!m_initialised || IsGamePaused())
		{
			return;
		}
		UpdateSuccesToShow();
		
		
		if (m_delayUnlockSucces != null)
		{
			foreach (KeyValuePair<string, int> item in m_delayUnlockSucces)
			{
				TryUnlockSucces(item.Key, item.Value, true);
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
		m_showTimer -= UnityEngine.Time.deltaTime;
		if (SuccesToShow == null || SuccesToShow.Count == 0)
		{
			return;
		}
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
		int num = ((m_showTimer > 0f) ? 1 : 0);
		return SuccesToShow.Count + num;
	}

	public void CallVerifySucces(string ID, int varValue, bool HappendVSMe)
	{
		if (GameTools.IsVSMe() != HappendVSMe)
		{
			return;
		}
		CallVerifySucces(ID, varValue);
	}

	public void CallVerifySucces(string ID, int varValue)
	{
		if (UnityEngine.Application.loadedLevelName == "scene_tuto_micro" || ID == "AD017")
		{
			CheckAttackedByAllColor();
			return;
		}
		executeVerifySucces(ID, varValue);
	}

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

	private void ModifySucces(JSONArray array)
	{
		NetworkWrapper.Instance.ModifySuccess(array, SuccesSaveComplete);
	}

	private void SaveSucces()
	{
		if (GameTools.Player == null)
		{
			return;
		}
		PushToDataBase();
	}

	private void SuccesSaveComplete(HttpServiceJSONCall.ConnectionState state, JSONNode result)
	{
		WaitForSaveResult = false;
		SuccesSaveSucces = state.Status == HttpServiceJSONCall.ConnectionStateStatus.OK;
		if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.OK)
		{
			if (result["amount"] != null)
			{
				ScoringLevel.PrismToAdd += result["amount"].AsInt;
			}
			JSONArray asArray = result["cards"].AsArray;
			foreach (JSONNode item in asArray)
			{
				int num = item["item_id"].AsInt;
				int num2 = item["card_id"].AsInt;
				GameTools.Player.Collection.UnlockSpecificCard(num, num2, true);
			}
		}
	}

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

	public JSONNode GetAllSuccesNode()
	{
		JSONArray jSONArray = new JSONArray();
		jSONArray.Name = "success";
		jSONArray.AddBracket = true;
		jSONArray.UniqueItem = true;
		foreach (Success successe in Successes)
		{
			JSONClass value = SuccesToNode(successe);
			JSONClass jSONClass = new JSONClass();
			jSONClass.RemoveBracket = true;
			jSONClass.Add(successe.ID, value);
			jSONArray.Add(successe.ID, jSONClass);
		}
		return jSONArray;
	}

	private JSONClass SuccesToNode(Success s)
	{
		int value = 0;
		SuccesVarDico.TryGetValue(s.ID, out value);
		int num = 0;
		if (s.State == SuccesState.Unlocked)
		{
			num = 1;
		}
		if (s.State == SuccesState.Completed)
		{
			num = 2;
		}
		return new JSONClass
		{
			{
				"current_step",
				new JSONData(s.CurrentStep)
			},
			{
				"state_id",
				new JSONData(num)
			},
			{
				"local_variable",
				new JSONData(value)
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
			int succesVar = value;
			TryUnlockSucces(ID, succesVar, false);
		}
	}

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

	public void PushToDataBase(bool forcePush = false)
	{
		JSONArray jSONArray = new JSONArray();
		jSONArray.Name = "success";
		jSONArray.AddBracket = true;
		jSONArray.UniqueItem = true;
		if (m_remoteSuccesVar.Count == 0 && !forcePush)
		{
			return;
		}
		foreach (KeyValuePair<string, int> item in m_remoteSuccesVar)
		{
			SuccesVarDico[item.Key] = item.Value;
			Success success = GetSuccesByID(item.Key);
			if (success == null)
			{
				continue;
			}
			JSONClass value = SuccesToNode(success);
			JSONClass jSONClass = new JSONClass();
			jSONClass.RemoveBracket = true;
			jSONClass.Add(item.Key, value);
			jSONArray.Add(item.Key, jSONClass);
		}
		ModifySucces(jSONArray);
		if (GameTools.Player != null)
		{
			GameTools.Player.UnlockedSuccesDescription = GetAllSuccesString();
		}
		m_remoteSuccesVar.Clear();
	}

	public void ReadDescription()
	{
		m_initialisedSuccesPanelCount = 0;
		int num2 = 0;
		int num3 = 0;
		int num4 = 0;
		List<int> list = new List<int>();
		list.Add(0);
		list.Add(0);
		list.Add(0);
		list.Add(0);
		list.Add(0);
		list.Add(0);
		SuccesCountPerType = list;
		SuccesVarDico = new Dictionary<string, int>();
		List<int> list2 = new List<int>();
		list2.Add(0);
		list2.Add(0);
		list2.Add(0);
		list2.Add(0);
		list2.Add(0);
		list2.Add(0);
		SuccesCountUnlockPerType = list2;
		m_initialised = true;
		num2 = 0;
		num3 = 0;
		num4 = 0;
		if (GameTools.Player.UnlockedSuccesDescription == null || GameTools.Player.UnlockedSuccesDescription == "null")
		{
			PushToDataBase(true);
		}
		string text = GameTools.Player.UnlockedSuccesDescription;
		if (text == null)
		{
			PushToDataBase(true);
			text = GameTools.Player.UnlockedSuccesDescription;
		}
		JSONNode jSONClass = JSON.Parse(text);
		if (jSONClass == null)
		{
			PushToDataBase(true);
			text = GameTools.Player.UnlockedSuccesDescription;
			jSONClass = JSON.Parse(text);
		}
		
		foreach (KeyValuePair<string, JSONNode> item in jSONClass.ChildrenDict)
		{
			JSONNode jSONNode = item.Value;
			Success succesByID = GetSuccesByID(item.Key);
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
			succesByID.CurrentStep = jSONNode["current_step"].AsInt;

			
			int asInt = jSONNode["state_id"].AsInt;
			if (asInt == 2)
			{
				SuccesCountPerType[2 * succesCatIndex + 1] += succesByID.TotalStepCount;
				succesByID.CurrentStep = succesByID.TotalStepCount;
				succesByID.State = SuccesState.Completed;
				if (succesCatIndex == 0)
				{
					num2++;
				}
				if (succesCatIndex == 1)
				{
					num3++;
				}
				if (succesCatIndex == 2)
				{
					num4++;
				}
			}
			if (asInt == 0)
			{
				SuccesCountPerType[2 * succesCatIndex + 1] += succesByID.CurrentStep;
				succesByID.State = SuccesState.Locked;
			}
			if (asInt == 1)
			{
				SuccesCountPerType[2 * succesCatIndex + 1] += succesByID.CurrentStep;
				succesByID.State = SuccesState.Unlocked;
				NeedUpdateSuccesPastille = true;
			}
			int asInt2 = jSONNode["local_variable"].AsInt;
			SuccesVarDico[succesByID.ID] = asInt2;
			CallVerifySucces(succesByID.ID, asInt2);
			succesByID.NeedRefreshVisual = true;
		}
		Instance.SetVarData("AA099", num2);
		Instance.SetVarData("AD099", num3);
		Instance.SetVarData("AP099", num4);
	}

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

	private Success GetSuccesByID(string succesID)
	{
		foreach (Success successe in Successes)
		{
			if (successe.ID == succesID)
			{
				return successe;
			}
		}
		Logger.LogError("Can't find Succes: " + succesID);
		return null;
	}

	public void SaveLevelHandler()
	{
		string text = string.Empty;
		int num = -1;
		List<int> list = new List<int>();
		int num2 = MacroItemInfos.Instance.GetitemCountInGroup(SalesGroups.TRAPS);
		int num3 = 0;
		foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
		{
			int num4 = 0;
			int num5 = 0;
			int num6 = 0;
			int num7 = 0;
			num++;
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
						num4++;
					}
					else if (item.ItemInfos.MicroItem == SpecialItem.Geyser)
					{
						num5++;
					}
					else if (item.ItemInfos.MicroItem == SpecialItem.DalleTrap)
					{
						num6++;
					}
					else if (item.ItemInfos.MicroItem == SpecialItem.Tesla)
					{
						num7++;
					}
					int number = item.ItemInfos.Index + 1;
					int typeIndex = GetTypeIndex(item.ItemInfos);
					if (typeIndex != 0 && !list.Contains(typeIndex))
					{
						list.Add(typeIndex);
						if (item.ItemInfos.Family == SalesGroups.TRAPS)
						{
							num3++;
						}
					}
					text += NetworkWrapper.GetstringFromNumber(number);
				}
			}
			if (num4 >= 8)
			{
				Instance.CallVerifySucces("AD007", 8);
			}
			if (num5 >= 10)
			{
				Instance.CallVerifySucces("AD008", 10);
			}
		}
		if (list.Count >= 5)
		{
			Instance.CallVerifySucces("AD009", 5);
		}
		Instance.SetVarData("AD006", num3);
	}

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

	public void CheckSubNoteSucces(List<string> allResults)
	{
		if (allResults.Count != 4)
		{
			return;
		}
		bool flag = true;
		bool flag2 = true;
		bool flag3 = true;
		flag &= allResults[0] == "A";
		flag &= allResults[1] == "C";
		flag &= allResults[2] == "D";
		flag &= allResults[3] == "C";
		flag2 &= allResults[0] == "A";
		flag2 &= allResults[1] == "B";
		flag2 &= allResults[2] == "B";
		flag2 &= allResults[3] == "A";
		flag3 &= allResults[0] == "D";
		flag3 &= allResults[1] == "D";
		flag3 &= allResults[2] == "D";
		flag3 &= allResults[3] == "D";
		if (flag2)
		{
			Instance.CallVerifySucces("AP009", 1);
		}
		if (flag)
		{
			Instance.CallVerifySucces("AP008", 1);
		}
		if (flag3)
		{
			Instance.CallVerifySucces("AP017", 1);
		}
	}

	public void CheckAllColorAttacked(int OtherColor)
	{
		int varData = Instance.GetVarData("AA014");
		bool[] array = new bool[6];
		for (int i = 5; i > -1; i--)
		{
			int num = (int)UnityEngine.Mathf.Pow(2f, i);
			if (varData >= num)
			{
				array[i] = true;
				varData -= num;
			}
			else
			{
				array[i] = false;
			}
		}
		array[OtherColor] = true;
		array[GameTools.Player.ColorID] = true;
		varData = 0;
		for (int j = 5; j > -1; j--)
		{
			int num2 = (int)UnityEngine.Mathf.Pow(2f, j);
			if (array[j])
			{
				varData += num2;
			}
		}
		Instance.SetVarData("AA014", varData);
	}

	public void CheckWinAgainAllColor(int OtherColor)
	{
		int varData = Instance.GetVarData("AD014");
		bool[] array = new bool[6];
		for (int i = 5; i > -1; i--)
		{
			int num = (int)UnityEngine.Mathf.Pow(2f, i);
			if (varData >= num)
			{
				array[i] = true;
				varData -= num;
			}
			else
			{
				array[i] = false;
			}
		}
		array[OtherColor] = true;
		array[GameTools.Player.ColorID] = true;
		varData = 0;
		for (int j = 5; j > -1; j--)
		{
			int num2 = (int)UnityEngine.Mathf.Pow(2f, j);
			if (array[j])
			{
				varData += num2;
			}
		}
		Instance.SetVarData("AD014", varData);
	}

	public void CheckAttackedByAllColor(int OtherColor = -1)
	{
		int num = UnityEngine.Mathf.Max(0, Instance.GetVarData("AD017"));
		byte[] bytes = BitConverter.GetBytes(num);
		List<byte> list = new List<byte>();
		for (int i = 0; i < 4; i++)
		{
			byte b = (byte)(bytes[i] << 4);
			b = (byte)(b >> 4);
			list.Add(b);
			list.Add((byte)(bytes[i] >> 4));
		}
		if (OtherColor >= 0 && list[OtherColor] < 10)
		{
			list[OtherColor]++;
		}
		
		int num2 = 99;
		for (int j = 0; j < 6; j++)
		{
			if (j != GameTools.Player.ColorID)
			{
				num2 = UnityEngine.Mathf.Min((int)list[j], num2);
			}
		}
		if (num2 > 9 && GetSuccesByID("AD017").State == SuccesState.Locked)
		{
			UnlockSucces("AD017", true, true);
		}
		for (int k = 0; k < 4; k++)
		{
			bytes[k] = (byte)(list[k * 2] + (list[k * 2 + 1] << 4));
		}
		if (OtherColor >= 0)
		{
			Instance.SetVarData("AD017", BitConverter.ToInt32(bytes, 0));
		}
	}

	public void ClearDatas()
	{
		SuccesVarDico.Clear();
	}

	public void ResetSucces()
	{
		m_remoteSuccesVar.Clear();
		foreach (Success successe in Successes)
		{
			successe.CurrentStep = 0;
			successe.State = SuccesState.Locked;
			if (SuccesVarDico.ContainsKey(successe.ID))
			{
				SuccesVarDico[successe.ID] = 0;
			}
			m_remoteSuccesVar.Add(successe.ID, 0);
			SetVarData(successe.ID, 0);
		}
		GameTools.Player.UnlockedSuccesDescription = GetAllSuccesString();
		PushToDataBase();
	}

	public void ResetSpecificSucces(string ID)
	{
		SetVarData(ID, 0);
		foreach (Success successe in Successes)
		{
			int value = 0;
			SuccesVarDico.TryGetValue(successe.ID, out value);
			if (successe.ID == ID)
			{
				successe.CurrentStep = 0;
			}
		}
		GameTools.Player.UnlockedSuccesDescription = GetAllSuccesString();
	}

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
