/*
 * On click it asks the server for the named player. When the answer comes, it records the revenge,
 * uses that player's colour and soldier skin for the enemy and loads the attack level against
 * them.
 */
using UnityEngine;

// Revenge button of a debrief line: attacks back the player who attacked.
public class ButtonRevenge : MonoBehaviour
{
	public string PlayerName;
	public int PlayerID;
	public string PlayerVersion;

	void OnClick()
	{
		NetworkWrapper.Instance.GetPlayer(PlayerName, PlayerReceived);
	}

	void PlayerReceived(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node)
	{
		// On a server error nothing is changed and no level loads.
		if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
			return;
		NetworkPlayer enemy = new NetworkPlayer(node);
		GameTools.Player.AddRevengeDone(PlayerID);
		GameTools.EnemyColor = enemy.Color;
		PlayerPrefsX.SetColor("EnemyColor", enemy.Color);
		LevelAttack.PlayerToAttack = enemy;
		SkinMacroBuilder.SoldierSkin = enemy.SoldierSkinName;
		LevelAttack.StartNewAttack();
		LoadingScreen.LoadLevel("LevelAttack");
	}
}
