using System.Collections.Generic;
using UnityEngine;

// The map of the player being attacked ("LevelAttack" scene): the attacker picks the areas he fights one after another.
public class LevelAttack : MacroLevelCommon
{
	public static new LevelAttack Instance;
	public static NetworkPlayer PlayerToAttack;
	public static List<int> AttackedMapIDs = new List<int>();
	public static int CurrentMapToAttackSelected;
	public static int CurrentMapWeight;
	public static bool ReplayMode;
	public static bool ViewOnlyMode;

	public bool IsViewOnlyMode
	{
		get { return ViewOnlyMode; }
	}

	// A new attack against PlayerToAttack: no area fought yet.
	public static void StartNewAttack()
	{
		AttackedMapIDs = new List<int>();
		CurrentMapToAttackSelected = 0;
		CurrentMapWeight = 0;
		ReplayMode = false;
		ViewOnlyMode = false;
		ScoringLevel.SetMaxAreaCount(PlayerToAttack != null ? PlayerToAttack.GetTeritoryCount() : 1);
	}

	void Awake()
	{
		Instance = this;
		MacroLevelCommon.Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
		if (MacroLevelCommon.Instance == this)
			MacroLevelCommon.Instance = null;
	}

	void Update()
	{
		InputsManager.Instance.Update();
	}

	// Fights this area of the attacked map next.
	public void AttackArea(AreaBehavior area)
	{
		CurrentMapToAttackSelected = area.AreaId;
		CurrentMapWeight = area.CurrentCost;
		if (!AttackedMapIDs.Contains(area.AreaId))
			AttackedMapIDs.Add(area.AreaId);
		PlayerPrefsX.SetColor("EnemyColor", GameTools.EnemyColor);
		LoadingScreen.LoadLevel("VersusScene");
	}
}
