/*
 * Two tests drive the host's scenes against the game-server fixture. The constructor resets the
 * engine online before each test. The first test stores team colours and a skin in PlayerPrefs and
 * loads Intro. Once the intro's preload is done, it checks the unit materials' colours and one
 * pixel of the soldiers' render texture. The second test gives the player an unviewed raid, opens
 * the map's debrief and presses revenge. It then checks that the attack targets the raider and
 * that the revenge is spent afterwards.
 */
using static TestEngine;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The game around the battle: skins and team colours, the debrief's revenge, through the host's
// scenes and the game-server stand-in.
[Collection("Engine")]
public class SkinAndRevengeTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_server;

	public SkinAndRevengeTests(GameServerFixture server)
	{
		m_server = server;
		// xUnit builds a new instance for each test, so each test starts from a fresh engine
		// pointed at the fixture's server, with no player loaded or attacked.
		TestEngine.FreshOnline(server.Url);
	}


	static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	// A player made on the server, saved as the device's player; returns his Player/Get view.
	internal static JSONNode ServerPlayer(GameServerFixture server, string prefix, int color = 2)
	{
		return server.Record(server.DevicePlayer(prefix, color).name);
	}

	[Fact]
	public void TeamColoursAndSkin_AreAppliedToTheTextures()
	{
		ServerPlayer(m_server, "Painter", 2);
		PlayerPrefs.SetString("SoldierSkin", "SoldierSkin_001");
		PlayerPrefsX.SetColor("PlayerColor", ColorTool.GetColorFromIndex(2));
		PlayerPrefsX.SetColor("EnemyColor", ColorTool.GetColorFromIndex(4));
		GameTools.EnemyColor = ColorTool.GetColorFromIndex(4);
		Application.LoadLevel("Intro");
		SceneIntro intro = Find<SceneIntro>();
		// The material colours are checked only after the intro reports its preload done, since
		// the frames before it have not set them yet.
		RunUntil(() => intro.Preload);
		Assert.Equal(ColorTool.GetColorFromIndex(2), Resources.Load<Material>("Materials/PlayerUnits").color);
		Assert.Equal(ColorTool.GetColorFromIndex(4), Resources.Load<Material>("Materials/EnemyUnits").color);
		RenderTexture macro = (RenderTexture)Resources.Load<Material>("Materials/MacroSoldiers").mainTexture;
		// ReadPixels copies from the active render target, so the material's texture is made
		// active just for the read and unset right after.
		RenderTexture.active = macro;
		Texture2D read = new Texture2D(macro.width, macro.height);
		read.ReadPixels(new Rect(0, 0, macro.width, macro.height), 0, 0);
		RenderTexture.active = null;
		Assert.Equal(Color.red, read.GetPixel(1, 1));
	}

	[Fact]
	public void DebriefRevenge_AttacksTheAttacker_OnceOnly()
	{
		JSONNode attacker = ServerPlayer(m_server, "Raider", 4);
		string raider = attacker["name"];
		JSONNode me = ServerPlayer(m_server, "Keeper");
		// This is three hours before now, in the entry's date format, so the debrief label's only
		// parameter at 69 comes out as "3".
		string date = DateTime.Now.AddHours(-3).ToString("yyyy-MM-dd HH:mm:ss");
		// The raid is a won attack carrying the raider's name, server id and colour, so the
		// revenge button can find him among the server's players.
		me["unviewed"] = JSON.Parse("[{\"informations\":{\"name\":\"" + raider + "\",\"id\":" + attacker["id"] + ",\"color\":4,\"win\":true,\"defender_score\":\"C\",\"attacker_step\":2,"
			+ "\"attacker_elo\":520,\"map_attacked\":1,\"maps\":{\"1\":{\"difficulty\":1,\"items\":[{\"id\":0}]}},\"history\":\"\"},"
			+ "\"date\":\"" + date + "\",\"game_elo_offset_defender\":\"-12\",\"destructions\":\"No_Destruction\",\"version\":\"1\"}]");
		GameTools.Player = new NetworkPlayer(me);
		Application.LoadLevel("CreationMap");
		RunUntil(() => Find<DebriefItem>() != null);

		DebriefItem item = Find<DebriefItem>();
		Assert.Equal(new[] { "3" }, item.LabelDate.GetComponent<UILabelParameters>().Parameters);
		UICamera.Click(item.RevengeButton);
		RunUntil(() => Application.loadedLevelName == "LevelAttack");
		Assert.Equal(raider, LevelAttack.PlayerToAttack.Name);
		Assert.False(GameTools.Player.RevengeAvailable(LevelAttack.PlayerToAttack.ID));
		// Back on the map, the raid's revenge button is gone.
		Application.LoadLevel("CreationMap");
		Engine.Run(1);
		RunUntil(() => Find<DebriefItem>() != null);
		Assert.False(Find<DebriefItem>().RevengeButton.activeSelf);
	}
}
