using UnityEngine;

// Training button of an area: the player attacks his own map.
public class AttackMyselfButton : MonoBehaviour
{
	public AreaBehavior Area;

	void OnClick()
	{
		LevelAttack.PlayerToAttack = GameTools.Player;
		GameTools.EnemyColor = ColorTool.GetColorFromIndex(GameTools.Player.ColorID + 1);
		PlayerPrefsX.SetColor("EnemyColor", GameTools.EnemyColor);
		LevelAttack.StartNewAttack();
		LoadingScreen.LoadLevel("LevelAttack");
	}
}
