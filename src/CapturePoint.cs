/*
 * Runs a capture point: a ring on the ground fills while units hostile to the current owner stand
 * in range, and the point changes hands when the fill reaches 1. Start builds two flat rings from
 * one shared 37-point outline. Each frame, base.Update gathers the units in range, Update raises
 * or drains m_capturePercent and switches looping sounds when the capture state changes, and
 * UpdateCapturePercent splits the ring between the attacker and owner colours. Capture changes the
 * owner and, for team 0, either starts the boss sequence or runs Execute. EndCapture hides this
 * point and its linked point and advances the static capture index that all points share.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using Vectrosity;

public class CapturePoint : TriggerBehavior {

	#region Attributes

	/// <summary>
	/// Number of ring segments; the outline holds CircleSize + 1 points so that the last point can
	/// close the loop.
	/// </summary>
	private const int CircleSize = 36;
	/// <summary>
	/// Shared by every capture point and set back to 0 by each Start; EndCapture increments it, and
	/// Capture and SpawnPieces read it to tell the first point from later ones.
	/// </summary>
	private static int s_currentCaptureIndex = 0;
	public static int CurrentPointIndex
	{
		get
		{
			return s_currentCaptureIndex;
		}
	}
	/// <summary>
	/// Only used to give each instance's lines a distinct name; it grows once per Start and is
	/// never reset.
	/// </summary>
	private static int s_currentIndex = 0;

	/// <summary>
	/// Set when team 0 captures this point.
	/// </summary>
	public static CapturePoint CurrentPoint;
	public Material Material;
	/// <summary>
	/// Start makes this link two-way, so EndCapture on either point also makes the other disappear.
	/// </summary>
	public CapturePoint LinkedPoint = null;
	
	/// <summary>
	/// Starts false, so the base Update only gathers team 0 squads; it turns true once team 0 owns
	/// the point, so other teams' units are then counted and can take it back.
	/// </summary>
	private bool m_acceptEnnemies = false;
	protected override bool AcceptEnemies
	{
		get
		{
			return m_acceptEnnemies;
		}
	}

	enum CaptureState
	{
		Nothing,
		Capturing
	}

	/// <summary>
	/// Owner team; it starts as 1, so team 0 is the first attacker.
	/// </summary>
	private int m_currentTeam = 1;
	/// <summary>
	/// Fraction of the ring, from 0 to 1, drawn in the attacker colour.
	/// </summary>
	private float m_capturePercent;
	private CaptureState m_captureState = CaptureState.Nothing;
	/// <summary>
	/// State from the previous frame, compared with the new one to detect the start or end of a
	/// capture for sound changes.
	/// </summary>
	private CaptureState m_lastCaptureState = CaptureState.Nothing;

	/// <summary>
	/// True, so the base Update lists units in m_unitsInTrigger instead of executing on first
	/// contact; Execute is called from Capture instead.
	/// </summary>
	protected override bool ManualExecute
	{
		get
		{
			return true;
		}
	}
	private VectorLine m_lineAttacker = null;
	private VectorLine m_lineCurrent = null; 

	/// <summary>
	/// Set by Disappear; it stops Update for good.
	/// </summary>
	private bool m_isDisappeared = false;

	#endregion

	#region Unity Methods
	private void Start()
	{
		s_currentCaptureIndex = 0;
		m_acceptEnnemies = false;
		m_currentTeam = 1;
		// Builds 36 points on a radius-15 circle in the XZ plane, 2π/36 (10 degrees) apart; the
		// extra last slot copies the first point so the outline closes.
		Vector3[] lines = new Vector3[CircleSize + 1];
		float angle = 0f;
		for(int i = 0; i < CircleSize; i++)
		{
			float x = Mathf.Cos(angle) * 15f;
			float z = Mathf.Sin(angle) * 15f;
			lines[i] = new Vector3(x, 0f, z);
			angle += 2 * Mathf.PI / CircleSize;
		}
		lines[lines.Length - 1] = lines[0];

		// The owner ring starts fully drawn (segments 0 to 36) in team 1 colour. Each ring gets
		// its own copy of Material, so recolouring one leaves the other and the shared asset
		// alone.
		m_lineCurrent = new VectorLine("CapturePointCurrent" + s_currentIndex, lines, new Material(Material), 1.5f, LineType.Continuous);
		m_lineCurrent.joins = Joins.Fill;
		m_lineCurrent.drawStart = 0;
		m_lineCurrent.drawEnd = lines.Length - 1;
		m_lineCurrent.material.color = TeamInformations.Instance.GetColorFromTeam(1);
		m_lineCurrent.Draw3DFlat(0.3f);
		
		m_lineAttacker = new VectorLine("CapturePointAttacker" + s_currentIndex, lines, new Material(Material), 1.5f, LineType.Continuous);
		m_lineAttacker.joins = Joins.Fill;
		m_lineAttacker.drawStart = 0;
		// drawEnd 0 leaves the attacker ring empty until capture progress exists.
		m_lineAttacker.drawEnd = 0;
		m_lineAttacker.material.color = TeamInformations.Instance.GetColorFromTeam(0);
		m_lineAttacker.Draw3DFlat(0.3f);

		// Parenting at a local position of zero centres both rings on this point and makes them
		// follow it.
		m_lineAttacker.vectorObject.transform.parent = gameObject.transform;
		m_lineCurrent.vectorObject.transform.parent = gameObject.transform;
		
		m_lineAttacker.vectorObject.transform.localPosition = Vector3.zero;
		m_lineCurrent.vectorObject.transform.localPosition = Vector3.zero;

		s_currentIndex += 1;

		// Verif unity
		if(LinkedPoint == this)
		{
			Logger.LogError("LinkedPoint error !");
		}

		// link
		if(LinkedPoint != null)
		{
			LinkedPoint.LinkedPoint = this;
		}
	}
	
	private void Update()
	{
		if(!Enabled || m_isDisappeared)
			return ;
		
		// Must run before the loop below, because it refills m_unitsInTrigger for this frame.
		base.Update();

		int currentTeam = this.m_currentTeam;
		this.m_captureState = CaptureState.Nothing;
		int attackingTeam = 0;
		// Any hostile unit in range sets Capturing; attackingTeam ends up as the team of the last
		// hostile unit in the list. With no units, the state stays Nothing.
		for (int i = 0; i < m_unitsInTrigger.Count; i++)
		{
			Unit unit = m_unitsInTrigger[i];
			if(!TeamInformations.Instance.IsEnemyTeam(unit.Team, currentTeam))
				continue;
			
			attackingTeam = unit.Team;
			this.m_captureState = CaptureState.Capturing;
		}

		if (m_captureState == CaptureState.Nothing)
		{
			// Drains at 1/5 per second (1/3 in the tutorial scene), so a full ring empties in 5 s
			// (3 s); the epsilon check skips the drain once the value is at zero.
			if(Math.Abs(m_capturePercent) > 0.0000001f)
			{
				if(Application.loadedLevelName == "scene_tuto_micro")
					m_capturePercent -= Time.deltaTime / 3;
				else
					m_capturePercent -= Time.deltaTime / 5;


				if(m_capturePercent <= 0f)
				{
					m_capturePercent = 0f;
					AudioController.Stop(SfxName.Gui_CaptureCamp_Lp);
					AudioController.Stop(SfxName.Gui_CaptureCamp_Reverse_Lp);
				}
				UpdateCapturePercent();
			}

			if(Application.loadedLevelName == "scene_tuto_micro" && Math.Abs(m_capturePercent) < 0.0001f)
				AudioController.Stop(SfxName.Gui_CaptureCamp_Lp);
		}
		else
		{
			// Fills at the same rate, so an uninterrupted capture from 0 takes 5 s (3 s in the
			// tutorial scene).
			if(Application.loadedLevelName == "scene_tuto_micro")
				m_capturePercent += Time.deltaTime / 3;
			else
				m_capturePercent += Time.deltaTime / 5;


			if (m_capturePercent >= 1)
			{
				// Capture resets the fill to 0. If it also disabled the point (the game-over
				// path), the ring is redrawn and the frame ends without the sound bookkeeping or
				// saving m_lastCaptureState.
				Capture(attackingTeam);
				if(!Enabled)
				{
					// ponctuel
					UpdateCapturePercent();
					return ;
				}
			}
			else
			{
				// Starts a loop sound only on the first capturing frame; the forward loop plays
				// for team 0 attackers and the reverse loop for others.
				if (m_lastCaptureState == CaptureState.Nothing && m_captureState == CaptureState.Capturing)
				{
					if (attackingTeam == 0)
						AudioController.Play(SfxName.Gui_CaptureCamp_Lp);
					else
						AudioController.Play(SfxName.Gui_CaptureCamp_Reverse_Lp);
				}
			}
			UpdateCapturePercent();
		}
		
		// Stop sound
		if(m_lastCaptureState == CaptureState.Capturing && m_captureState == CaptureState.Nothing)
		{
			// currentTeam is the owner at the start of this frame, which can differ from
			// m_currentTeam after a capture.
			if(currentTeam != 0)
			{
				AudioController.Stop(SfxName.Gui_CaptureCamp_Lp);
				
				if(m_capturePercent > 0f)
					AudioController.Play(SfxName.Gui_CaptureCamp_Reverse_Lp);
			}
			else
			{
				AudioController.Play(SfxName.Gui_CaptureCamp_Lp);
				AudioController.Stop(SfxName.Gui_CaptureCamp_Reverse_Lp);
			}
		}
		
		this.m_lastCaptureState = m_captureState;
	}

	/// <summary>
	/// Team 0 gets the music, the jingle, the optional invincibility and power-up bonuses, and from
	/// then on lets enemies in. Every capture then resets progress and recolours the rings.
	/// </summary>
	private void Capture(int capturingTeam)
	{
		if(capturingTeam == 0)
		{
			AudioController.Stop(SfxName.Gui_CaptureCamp_Reverse_Lp);

			MusicsManager.Instance.PlaySecondaryMusic();

			AudioController.Play(SfxName.Mus_Jingle_CampDefense);

			// Invicibility
			if(ColorWarState.HasSupportBonus(ColorWarState.ColorWarBonusSupport.PointCapturedInvincibility))
			{
				PowerUpsManager.Instance.PowerUpConsumption(PowerUpsManager.PowerUpsType.Invincibility, GlobalsVariables.ColorWarInvincibilityDuration, PowerUpsManager.PowerUpsType.Invincibility, false);
			}
			
			// Power up
			if(ColorWarState.HasSupportBonus(ColorWarState.ColorWarBonusSupport.PointCapturedPowerUp) && !PowerUpsManager.Instance.DroppedPowerUp)
			{
				ClassicGameplay.Instance.SpawnPowerUp(transform.position, false);
			}

			GameHistoriesManager.Instance.AddCapturePointStart(0);
			CurrentPoint = this;
			
			m_acceptEnnemies = true;
		}
		
		m_capturePercent = 0f;
		m_captureState = CaptureState.Nothing;
		
		// The previous owner's colour goes to the attacker ring, since that team is now the one
		// that can retake the point.
		int lastTeam = m_currentTeam;
		m_currentTeam = capturingTeam;

		// Sets the owner ring to white, then animates it to the new owner's colour over 0.2 s.
		m_lineCurrent.material.color = new Color(1f, 1f, 1f, 1f);
		Animable.AddAnimation(m_lineCurrent.vectorObject, new AnimationLerpColor(TeamInformations.Instance.GetColorFromTeam(m_currentTeam), 0.2f));
		
		m_lineAttacker.material.color = TeamInformations.Instance.GetColorFromTeam(lastTeam);
		
		// The logo is expected as the first child of this object.
		GameObject logo = transform.GetChild(0).gameObject;
		
		AudioController.Stop(SfxName.Gui_CaptureCamp_Reverse_Lp);

		if(capturingTeam == 0)
		{
			logo.renderer.material.SetTexture("_MainTex", TeamInformations.Instance.Logos[0]);
			logo.renderer.material.color = new Color(1f, 1f, 1f, 1f);
			Animable.AddAnimation(logo, new AnimationLerpColor(TeamInformations.Instance.GetColorFromTeam(0), 0.2f));
			// SI C'EST LE DERNIER POINT DE CAPTURE
			if(s_currentCaptureIndex > 0 && ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Fight)
			{
				if(LinkedPoint != null)
					GameObject.Destroy(LinkedPoint.gameObject);
				
				NetworkWrapper.Instance.StartCoroutine(StartBoss());
			}
			else
				Execute();
		}
		else
		{
			// Outside the tutorial scene, a capture by a team other than 0 ends the game and
			// disables the point; in the tutorial, only the rings change.
			if(Application.loadedLevelName != "scene_tuto_micro")
			{
				logo.renderer.material.SetTexture("_MainTex", TeamInformations.Instance.Logos[1]);
				logo.renderer.material.color = new Color(1f, 1f, 1f, 1f);
				Animable.AddAnimation(logo, new AnimationLerpColor(TeamInformations.Instance.GetColorFromTeam(1), 0.2f));
				
				AudioController.Stop(SfxName.Gui_CaptureCamp_Reverse_Lp);
				AudioController.Stop(SfxName.Gui_CaptureCamp_Lp);
				
				GameHistoriesManager.Instance.AddGameOverCapture();
				UI.Instance.CameraForcedPosition = transform.position;
				ClassicGameplay.Instance.GameOver();
				Enabled = false;
			}
		}
	}

	/// <summary>
	/// Gathers all team 0 squads at the point, waits 1.5 s, then sends away each soldier beyond
	/// BossMaxSoldier. It then spawns the boss zone, sets up the camera and player data, starts the
	/// BossMode script and hides the point.
	/// </summary>
	private IEnumerator StartBoss()
	{
		foreach(Squad squad in SoldiersManager.Instance.GetSquads(0))
		{
			SoldiersManager.Instance.MoveSquad(squad, this.transform.position);
		}
		yield return new WaitForSeconds(1.5f);
		int it = 0;

		int soldiersCount = SoldiersManager.Instance.GetTeamSoldierCount(0);
		foreach(Squad squad in SoldiersManager.Instance.GetSquads(0))
		{
			foreach(Unit unit in squad.Units)
			{
				var soldier = unit as Soldier;
				// The counter grows only for Soldier units, counted across squads in order; for
				// example, with BossMaxSoldier 10, the 11th soldier onward leaves the screen at a
				// 3.5 speed boost.
				if(soldier != null && ++it > ClassicGameplay.Instance.BossMaxSoldier)
				{
					soldier.GoOutOfScreen = true;
					soldier.m_speedBoost = 3.5f;
				}
			}
		}
		
		GameObject prefab = Resources.Load("BossZone") as GameObject;
		GameObject bossZone = GameObject.Instantiate(prefab, transform.position, Quaternion.identity) as GameObject;
		bossZone.name = "BossZone";
		
		// Camera zoom out
		UI.Instance.FadeCamSize(30);
		
		TeamInformations.Instance.SetPlayerIndexInfos(2, 5);
		
		SoldiersManager.Instance.UpdatePlayerInformations();
		GameHistoriesManager.Instance.StartBossFight();

		ScriptBehavior script = new GameObject().AddComponent<ScriptBehavior>();
		var asset = ScriptAssetsManager.GetScript("BossMode");
		script.Initialize(asset);
		script.BehaviorTreeName = "BossMode";
		script.Execute(null);
		
		Disappear();
	}
	
	private void UpdateCapturePercent()
	{
		// Truncates to a segment index; for example, 0.5 gives 18, so the owner ring draws
		// segments 18 to 36 and the attacker ring 0 to 18, and the two meet at point 18.
		int percent = (int)(m_capturePercent * CircleSize);
		
		// Draw percent
		m_lineCurrent.drawStart = percent;
		m_lineCurrent.drawEnd = CircleSize;
		m_lineCurrent.Draw3DFlat(0.3f);
		
		// Draw percent attacker
		m_lineAttacker.drawStart = 0;
		m_lineAttacker.drawEnd = percent;
		m_lineAttacker.Draw3DFlat(0.3f);
	}
	
	/// <summary>
	/// Only recolours both rings to the selected colour; the owner and the progress stay unchanged.
	/// </summary>
	public void ForceCapture()
	{
		m_lineCurrent.material.color = ColorTool.GetColorFromIndex(ColorSelector.SelectedColorIndex);
		m_lineAttacker.material.color = ColorTool.GetColorFromIndex(ColorSelector.SelectedColorIndex);
	}
	
	/// <summary>
	/// Disables the point, empties the ring and hides both linked points. It may spawn pieces for
	/// the index as it stood before being incremented, then advances the shared index.
	/// </summary>
	public void EndCapture()
	{
		Enabled = false;
		m_capturePercent = 0f;
		UpdateCapturePercent();

		GameHistoriesManager.Instance.AddCapturePointEnd(0);

		Disappear();

		if(LinkedPoint != null)
			LinkedPoint.Disappear();

		if(s_currentCaptureIndex == 0)
		{
			AudioController.Play(SfxName.Mus_Jingle_NextPhase);
		}

		MusicsManager.Instance.PlayNormalMusic();

		// True only when both players are known and the player is not the one under attack.
		bool isOwner = GameTools.Player != null && LevelAttack.PlayerToAttack != null && GameTools.Player.ID != LevelAttack.PlayerToAttack.ID;
		if(isOwner)
			StartCoroutine(SpawnPieces(s_currentCaptureIndex));

		s_currentCaptureIndex += 1;

		// Below level 5, every squad on both sides is paused and victory is declared.
		if(GameTools.Player != null && GameTools.Player.Level < 5)
		{
			// pause pour les 2 squares
			foreach(Squad squad in SoldiersManager.Instance.GetSquads(0))
			{
				squad.Paused = true;
			}
			foreach(Squad squad in SoldiersManager.Instance.GetSquadEnemies())
			{
				squad.Paused = true;
			}

			ClassicGameplay.Instance.SetVictory();
		}
	}
	
	/// <summary>
	/// Fades the owner ring to transparent white over 0.8 s while scaling it up by 1.3; the added
	/// curve keys shape that growth. The attacker ring is left as it is.
	/// </summary>
	public void Disappear()
	{
		m_isDisappeared = true;

		AudioController.Stop(SfxName.Gui_CaptureCamp_Reverse_Lp);
		AudioController.Stop(SfxName.Gui_CaptureCamp_Lp);
		Animable.AddAnimation(m_lineCurrent.vectorObject, new AnimationLerpColor(new Color(1f, 1f, 1f, 0f), 0.8f));

		TweenScale tween = TweenScale.Begin(m_lineCurrent.vectorObject, 0.8f, m_lineCurrent.vectorObject.transform.localScale * 1.3f);
		tween.animationCurve.AddKey(0.3f, 0.5f);
		tween.animationCurve.AddKey(0.8f, 0.9f);
	}

	private IEnumerator SpawnPieces(int currentCaptureIndex)
	{
		yield return new WaitForSeconds(0.5f);
		// Piece circle 0 for the first point and 1 for every later one, with the count for each
		// taken from CommonLoader.
		int circleId = currentCaptureIndex == 0 ? 0 : 1;

		int nbPieces = CommonLoader.PiecesCircle1;
		if(currentCaptureIndex > 0)
			nbPieces = CommonLoader.PiecesCircle2;

		if(nbPieces > 0)
		{
			AudioController.Play(SfxName.Gui_Pickup_GoldCoins_Apparition_Lp);
		}

		// Spawns one piece every 0.1 s, so 5 pieces take about 0.5 s. While gameplay is paused, it
		// polls every 0.1 s and restarts the loop sound after each wait.
		for(int i = 0; i < nbPieces; ++i)
		{
			while(ClassicGameplay.Instance.GameplayPaused)
			{
				AudioController.Stop(SfxName.Gui_Pickup_GoldCoins_Apparition_Lp);
				yield return new WaitForSeconds(0.1f);
				AudioController.Play(SfxName.Gui_Pickup_GoldCoins_Apparition_Lp);
			}

			ClassicGameplay.Instance.SpawnPieces(gameObject.transform.position, true, "Spawn");
			yield return new WaitForSeconds(0.1f);
		}

		// With the MorePillaging bonus, it waits 0.6 s and then spawns the same number of pieces
		// again.
		if(ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.MorePillaging)
		{
			yield return new WaitForSeconds(0.25f + 0.25f + 0.1f);

			for(int i = 0; i < nbPieces; ++i)
			{
				while(ClassicGameplay.Instance.GameplayPaused)
				{
					AudioController.Stop(SfxName.Gui_Pickup_GoldCoins_Apparition_Lp);
					yield return new WaitForSeconds(0.1f);
					AudioController.Play(SfxName.Gui_Pickup_GoldCoins_Apparition_Lp);
				}

				ClassicGameplay.Instance.SpawnPieces(gameObject.transform.position, true, "Spawn");
				yield return new WaitForSeconds(0.1f);
			}
		}

		// The pillage is reported only after all pieces have spawned, and only when there is a
		// player to attack.
		if(LevelAttack.PlayerToAttack != null)
		{
			NetworkWrapper.Instance.PillagePieces(LevelAttack.PlayerToAttack.ID, CommonLoader.TerritoryID, circleId);
		}

		yield return new WaitForSeconds(0.1f);
		AudioController.Stop(SfxName.Gui_Pickup_GoldCoins_Apparition_Lp);
	}

	/// <summary>
	/// Sets the colour through the renderer of the owner ring's object.
	/// </summary>
	public void SetColorCurrentLine(Color color)
	{
		m_lineCurrent.vectorObject.renderer.material.color = color;
	}
	#endregion
}
