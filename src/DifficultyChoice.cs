using UnityEngine;

// A difficulty offered by an area's selector on the player's own map: pressed, the area takes it, bought first with the
// player's money (its TerritoriesManager cost) when he does not own it yet; its lock shows while it is not owned.
public class DifficultyChoice : MonoBehaviour
{
	public int Difficulty;
	public UILabel CostLabel;
	public GameObject Lock;

	void OnEnable()
	{
		Refresh();
	}

	public void Refresh()
	{
		AreaBehavior area = GetComponentInParent<AreaBehavior>();
		if (area == null || GameTools.Player == null || TerritoriesManager.Instance == null)
			return;
		bool owned = GameTools.Player.OwnTerritoryDifficulty(area.AreaId, Difficulty);
		if (Lock != null)
			Lock.SetActive(!owned);
		if (CostLabel != null)
			CostLabel.text = owned ? string.Empty : TerritoriesManager.Instance.GetTerritoryInfos(area.AreaId, Difficulty).MoneyCost.ToString();
	}

	void OnClick()
	{
		AreaBehavior area = GetComponentInParent<AreaBehavior>();
		NetworkPlayer player = GameTools.Player;
		if (area == null || player == null || LevelCreation.Instance == null || TerritoriesManager.Instance == null)
			return;
		if (!player.OwnTerritoryDifficulty(area.AreaId, Difficulty))
		{
			int cost = TerritoriesManager.Instance.GetTerritoryInfos(area.AreaId, Difficulty).MoneyCost;
			if ((int)player.Money < cost)
			{
				AudioController.Play("Gui_Wrong_Gen");
				return;
			}
			LevelCreation.Instance.ModifyPlayerMoney(-cost, true, true);
			player.UnlockNewTerritory(area.AreaId, Difficulty);
		}
		area.SubId = Difficulty;
		MacroLevelCommon.Instance.SaveLevel(false, null);
		foreach (DifficultyChoice choice in transform.parent.GetComponentsInChildren<DifficultyChoice>())
			choice.Refresh();
	}
}
