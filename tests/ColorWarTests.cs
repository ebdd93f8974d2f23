using static TestEngine;
using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The colour-war map of the headquarters: an opponent found by his colour, raided, and the raid in his debrief.
[Collection("Engine")]
public class ColorWarTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_server;

	public ColorWarTests(GameServerFixture server)
	{
		m_server = server;
		// Each test starts fresh against the shared server.
		FreshOnline(server.Url);
	}

	static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

	[Fact]
	public void APlayerFoundByHisColour_IsRaided_AndSeesTheRaidInHisDebrief()
	{
		// A new player, whose map was never saved, on his headquarters: it saves the map it shows him.
		string defender = SkinAndRevengeTests.ServerPlayer(m_server, "Defender", 3)["name"];
		HeadquartersTests.OpenMap();
		RunUntilAnswered(() => m_server.Record(defender)["map_informations"] != null);
		// The data path stands for the device. It is kept so that the defender's device can be
		// used again.
		string device = Application.persistentDataPath;

		// The raider, on his own device, presses the defender's colour (his own colour's button is hidden; the newest
		// player, of another colour, is not found).
		Application.persistentDataPath = Directory.CreateTempSubdirectory("tw").FullName;
		SkinAndRevengeTests.ServerPlayer(m_server, "Other", 4);
		JSONNode raider = SkinAndRevengeTests.ServerPlayer(m_server, "Raider", 2);
		// The raider's tutorial step is set on the server, signed with the Hash his device stored.
		m_server.Post("Player/Update", "{\"name\":\"" + raider["name"] + "\",\"hash\":\"" + PlayerPrefs.GetString("Hash") + "\",\"fields\":{\"tutorial_step\":50}}");
		HeadquartersTests.OpenMap();
		Press("ColorWarButton");
		Assert.False(GameObject.Find("ColorWarContainer").transform.Find("FindOpponent2").gameObject.activeSelf);
		Press("FindOpponent3");
		RunUntilAnswered(() => Application.loadedLevelName == "LevelAttack");
		Assert.Equal(defender, LevelAttack.PlayerToAttack.Name);

		// His first area fought and lost (the raider does nothing), the scoring quit: the game is stored, with its elo change.
		Press("Show", () => GameObject.Find("Level1")?.transform.Find("DifficultyViewer/Show")?.gameObject);
		// The quit button is clicked as soon as the scoring shows it. The fight runs its course
		// for up to 6000 frames.
		RunUntil(() => UICamera.Click(Find<ScoringLevel>()?.QuitButton), "the fight never ended in its scoring", 6000);
		// The stored game shows up as unviewed on the defender's record.
		RunUntilAnswered(() => m_server.Record(defender)["unviewed"].Count > 0);
		Assert.True(m_server.Record(defender)["elo"].AsInt > 500);
		Assert.True(m_server.Record(raider["name"])["elo"].AsInt < 500);
		RunUntil(() => Application.loadedLevelName == "CreationMap");

		// Back on his own device, the defender sees the raid in his debrief, with its revenge button.
		Application.persistentDataPath = device;
		HeadquartersTests.OpenMap();
		RunUntil(() => Find<DebriefItem>() != null);
		Assert.Equal((string)raider["name"], Find<DebriefItem>().LabelPseudo.text);
		Assert.True(Find<DebriefItem>().RevengeButton.activeSelf);
	}
}
