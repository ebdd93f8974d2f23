using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestEngine;

// What the battle's taps take, through the UI camera as the scene builds it: the beaten leaders' bubbles in the micro
// tutorial (with its hand pointing at them) and in an attack's waves.
[Collection("Engine")]
public class TapTests : IDisposable
{
	readonly BattleTests battle = new BattleTests();

	public void Dispose()
	{
		battle.Dispose();
	}

	static Vector3 Screen(Vector3 world)
	{
		return Camera.main.WorldToScreenPoint(world);
	}

	// Where a world point shows on the screen, which a finger can touch only inside the screen.
	static Vector3 OnScreen(Vector3 world)
	{
		Vector3 at = Screen(world);
		Assert.True(at.x >= 0f && at.x <= UnityEngine.Screen.width && at.y >= 0f && at.y <= UnityEngine.Screen.height, world + " shows off the screen, at " + at);
		return at;
	}

	// Where the tutorial's hand shows on the screen.
	static Vector3 Hand()
	{
		GameObject hand = GameObject.Find("HandTutoUI");
		// The hand is drawn by its own camera, so its screen point comes from HandCamera, not
		// Camera.main.
		return hand.GetComponent<TutorialHandManager>().HandCamera.WorldToScreenPoint(hand.transform.position);
	}

	static float Apart(Vector3 a, Vector3 b)
	{
		// Compares screen x and y only; z is the depth from the camera.
		return Vector2.Distance(new Vector2(a.x, a.y), new Vector2(b.x, b.y));
	}

	[Fact]
	public void MicroTutorialEndsByATapALineAndTheLeadersBubblesTapped()
	{
		GameTools.Player = null;
		SpawnAction.LastCreatedSquad = null;
		LevelAttack.PlayerToAttack = new NetworkPlayer("Defender") { ID = 7, LevelDescription = "{\"1\":{\"items\":[]}}" };
		Application.LoadLevel("scene_tuto_micro");
		Assert.Equal(ColorTool.GetColorFromIndex(3), GameTools.EnemyColor);
		RunUntil(() => ClassicGameplay.Instance.State == ClassicGameplay.GameState.Playing, "the tutorial did not hand over");

		// The hand points at the spot to tap, on the screen; the finger goes there.
		Vector3 spot = new Vector3(0f, 0f, 20f);
		RunUntil(() => Apart(Hand(), Screen(spot)) < 20f, "the hand points elsewhere", 60);
		Input.SetMouseButton(0, true);
		RunUntil(() =>
		{
			// The finger's position is taken again each frame from the main camera, and must stay
			// on the screen.
			Input.SetMousePosition(OnScreen(spot));
			return SpawnAction.LastCreatedSquad != null;
		}, "the tap was not taken");
		Input.SetMouseButton(0, false);

		// Each beaten leader's bubble, pointed at by the hand, is tapped; a line takes the squad to the point.
		bool pointed = false;
		int frame = 0;
		RunUntil(() =>
		{
			PrisonnerSoldier bubble = UnityEngine.Object.FindObjectOfType<PrisonnerSoldier>();
			// The |= keeps pointed true once the hand has been within 30 pixels of a leader, so
			// later bubbles are tapped whether or not the hand is near them.
			if (bubble != null && (pointed |= Apart(Hand(), Screen(bubble.Squad.Leader.Position)) < 30f))
				BattleTests.Tap(bubble);
			// Every 90 frames while the text is Tuto_4, a drag through the midpoint takes the
			// squad to the capture point.
			if (++frame % 90 == 0 && GameObject.Find("TutoTxt").GetComponent<UILabel>().text == "Tuto_4")
			{
				Vector3 from = SoldiersManager.Instance.CurrentSquad.CenterOfMass, point = GameObject.Find("CapturePoint").transform.position;
				BattleTests.Drag(from, Vector3.Lerp(from, point, 0.5f), point);
			}
			return ClassicGameplay.Instance.State == ClassicGameplay.GameState.Victory;
		}, "the tutorial did not end", 3000);
		Assert.True(pointed);
	}

	[Fact]
	public void AttacksWaveEndsWhenItsLeaderIsTakenByATap()
	{
		SpawnAction.LastCreatedSquad = null;
		BattleTests.StartBattle(0);
		RunUntil(() => SpawnAction.LastCreatedSquad != null, "no wave came", 300);
		Squad wave = SpawnAction.LastCreatedSquad;

		RunUntil(() => UnityEngine.Object.FindObjectOfType<PrisonnerSoldier>() != null, "no leader beaten", 900);
		Engine.Run(60);
		// Sixty frames later the wave is still the same: it does not end while its beaten leader
		// stands.
		Assert.Same(wave, SpawnAction.LastCreatedSquad);
		Assert.True(wave.Count > 0, "the beaten leader stands");

		BattleTests.Tap(UnityEngine.Object.FindObjectOfType<PrisonnerSoldier>());
		RunUntil(() => wave.Count == 0 && SpawnAction.LastCreatedSquad != wave, "the wave did not end", 120);
	}
}
