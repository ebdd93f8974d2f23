/*
 * A button that starts an attack on a random opponent of its color. A click zooms the map
 * container toward the button and asks the server for players; once one arrives, the attack level
 * is loaded.
 */
using UnityEngine;
using System.Collections;

public class FindOpponentButton : MonoBehaviour
{
    public int ColorIndex = -1;
    public bool UseColorIndex;
    public GameObject ZoomDestination;
    
    /// <summary>
    /// Creates a placeholder player if none exists, then hides the button when its color is the
    /// player's own.
    /// </summary>
    public void Awake()
    {
    	if (GameTools.Player == null)
		{
			GameTools.Player = new NetworkPlayer("bob", string.Empty);
		}
		
        gameObject.SetActive(ColorIndex != GameTools.Player.ColorID);
    }

    public void OnClick()
    {
        AudioController.Play("Gui_Button_Attack");
        ScoringLevel.MapScoringData = null;
        GameObject wo = GameObject.Find("ColorWarContainer");
        
        // Position and scale tween together by a factor of 38 over 0.7 s, bringing the button's
        // zoom point toward the container's origin.
        Vector3 pos = this.gameObject.transform.localPosition + ZoomDestination.transform.localPosition;
		TweenPosition inst = TweenPosition.Begin(wo, 0.7f, -pos*38);
		inst.ignoreTimeScale = false;

		TweenScale inst2 = TweenScale.Begin(wo, 0.7f, Vector3.one * 38);
		inst2.ignoreTimeScale = false;

        StartCoroutine(GotoAttackAnimation());
    }

    IEnumerator GotoAttackAnimation()
    {
        yield return new WaitForSeconds(0.2f);
        NetworkWrapper.Instance.GetRandomPlayers(ReceivePlayer, ColorIndex);
    }

    IEnumerator ExecuteAttack(NetworkPlayer player)
    {
        yield return new WaitForSeconds(1.0f);
        GameTools.EnemyColor = player.Color;
        Color playerColor = PlayerPrefsX.GetColor("PlayerColor");
        bool colorDistanceValid =  ColorDistanceComparer.IsColorDistanceValid( playerColor, GameTools.EnemyColor);
        if (!colorDistanceValid) 
        {
            // If the two colors are too close, the enemy takes the next of six color indices,
            // wrapping from 5 to 0.
            GameTools.EnemyColor = ColorTool.GetColorFromIndex((ColorTool.GetColorIndex(playerColor) + 1) % 6);
        }
        LevelAttack.PlayerToAttack = player;
        SkinMacroBuilder.SoldierSkin = player.SoldierSkinName;
        LevelAttack.StartNewAttack();
        SceneManager.ForcedAwake = true;
        Application.LoadLevel("LevelAttack");
    }

    /// <summary>
    /// On error nothing happens. Otherwise the first player in the list is attacked after a
    /// one-second delay.
    /// </summary>
    void ReceivePlayer(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node)
    {
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            return;
        }
        NetworkPlayer player = new NetworkPlayer(node["list"][0]);
        StartCoroutine(ExecuteAttack(player));
    }
}
