/*
 * Flies one helicopter unit in a chain that follows a curve owned by a HeliTower (Ruche). Each
 * frame, UpdateInternal finishes deferred setup on its first call, refreshes visuals and speed,
 * then acts on a State: Attacking steers along the curve and drops a bomb, Reloading waits a
 * staggered delay and runs the Reloading helper, and Confusion then Falling play the death
 * sequence. Units are linked through Parent and Son; the first unit aims at the tower's curve and
 * each follower chases its parent, tuning its speed by distance. Tower flags such as StartShoot,
 * ReloadingTime and WaveAttacked are set and cleared by the first and last units to coordinate the
 * whole group. Static texture caches and the NavMeshPath are built by the first Initialize call
 * and shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeliPigment : FlyingUnit
{
	private static NavMeshPath s_path;
	public const float ProximityThresholdSqr = 0.25f;

	public const float TimePerCircle = 2f;

	public const float CircleRadius = 7f;

	/// <summary>
	/// Equals -π/4 radians (-45°), the same offset UpdateTexture adds literally to the heading
	/// angle.
	/// </summary>
	public const float CameraRotationOffset = -0.7853982f;

	public const float CurveSpeed = 1.5f;

	public const float ColorTiming = 0.75f;

	/// <summary>
	/// Matches the literal 1.2 in UpdateFalling: a viewport height above the top of the screen, at
	/// which a falling unit is removed.
	/// </summary>
	private const float HeightScreenDisappearing = 1.2f;

	/// <summary>
	/// Matches the 0.75 s that GetBomb puts on m_bombGotTimer.
	/// </summary>
	public const float HideBombShadowDuration = 0.75f;

	private Color m_coloration = Color.white;

	private float m_colorTimer;

	private Vector3 m_confusingPosition;

	private Vector3 m_randomArea;

	private float m_currentRandomMove;

	private GameObject m_bullet;

	public bool SpecialActionDone;

	public float FlyingSpeed;

	private float m_changingSpeedTimer;

	private float m_newSpeed;

	private bool m_waitingToLaunch;

	private bool m_waitingForSpeed;

	public float CurvePercent;

	private float m_currentSpeed;

	public HeliPigment Parent;

	public HeliPigment Son;

	public bool IsFirst;

	public bool IsLast;

	public int HelicopterID;

	public HeliTower Ruche;

	private float m_deathTimer;

	public bool BombLaunched = true;

	public bool EndOfLife;

	/// <summary>
	/// Reads and writes nothing locally; the flag lives on the tower and is shared by the whole
	/// chain.
	/// </summary>
	public bool WaveAttacked => Ruche.WaveAttacked;

	public Transform FlyingObject => m_helicopter.FlyingObjectsParent;

	public Transform ShellParent => m_helicopter.ShellParent;

	/// <summary>
	/// Squared so UpdateCurve can compare it with sqrMagnitude without a square root; for example,
	/// a spacing of 7 gives 49.
	/// </summary>
	public float DistanceBetweenHelicoptersSqr => m_helicopter.DistanceBetweenHelicopters * m_helicopter.DistanceBetweenHelicopters;

	/// <summary>
	/// Registry of live units: a unit is added at the end of FinalizeInitialization and removed
	/// when KillCoroutine resumes.
	/// </summary>
	public static List<HeliPigment> Units = new List<HeliPigment>();

	private bool m_initialized;

	private Reloading m_reloadingState;

	private TurningInAir m_turningState;

	private Flying m_flyingState;

	private HeliPigmentMonoBehavior m_helicopter;

	private float m_startingReloadingTimer;

	private Vector3 m_targetPosition;

	private Vector3 m_direction;

	private Vector3 m_deathPosition;

	private bool m_deathInitialized;

	private float m_currentRadius;

	private int m_targetedUnitIndex;

	private static int s_ids;

	private float m_lastAngle;

	/// <summary>
	/// Only these direction codes get sprite frames; UpdateTexture always picks one of them and
	/// covers the other headings by flipping.
	/// </summary>
	private static int[] s_textureDirections = new int[5] { 1, 2, 5, 6, 8 };

	private int m_propellerTextureIndex;

	private Transform m_flyingObjectsParent;

	private Transform m_shellParent;

	private exSprite m_propellerSprite;

	private exSprite m_visualSprite;

	private static Dictionary<int, int> s_textureIndexes;

	private static List<int> s_propellerTextureIndexes;

	private float m_bombGotTimer;

	private ShellFieldBehavior m_shell;

	private exSprite m_bombShadowSprite;

	/// <summary>
	/// Rotates a vector by -45° about the up axis; UpdateAttacking applies it to the random bomb
	/// offset.
	/// </summary>
	private static Quaternion s_semiLeft = Quaternion.AngleAxis(-45f, Vector3.up);

	private float m_startingAttackTimer;

	private float m_launchingBombDistance;

	private bool m_isAttacking;

	private State m_state = State.Attacking;

	private int m_rotationSide = 1;

	public Vector3 GetNextPosition(float offset = 0.2f)
	{
		return Ruche.GetCurvePosition(this, offset);
	}

	/// <summary>
	/// Builds a squad of HeliPigment units with squad shooting disabled, then places its first unit
	/// at the given position.
	/// </summary>
	public static Squad Create(Vector3 position)
	{
		Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("HeliPigment"), 100, Vector3.zero, null, 0, false, string.Empty, false, true, true, true);
		squad.DisableShoot = true;
		squad.FirstUnit.InitializePosition(position);
		return squad;
	}

	public void AttackWave()
	{
		Ruche.WaveAttacked = true;
	}

	/// <summary>
	/// Starts a 0.75 s tint that UpdateLifeColor fades in and out.
	/// </summary>
	public void SetColor(Color color)
	{
		m_colorTimer = 0.75f;
		m_coloration = color;
	}

	public void SetRuche(HeliTower ruche)
	{
		Ruche = ruche;
	}

	public void StartAttack()
	{
		m_isAttacking = true;
		m_state = State.Attacking;
	}

	public override float Spacing => 2f;

	public override float Radius => 2f;

	public override bool HasDestination => true;

	/// <summary>
	/// Caches references from the MonoBehaviour and fills the static atlas lookups only when they
	/// are still null, so the first instance does it for all of them. Frame keys are the texture
	/// name with a direction code appended, for example the name followed by 5.
	/// </summary>
	public override void Initialize()
	{
		m_helicopter = GameObject.GetComponent<HeliPigmentMonoBehavior>();
		m_flyingObjectsParent = m_helicopter.FlyingObjectsParent;
		m_shellParent = m_helicopter.ShellParent;
		m_visualSprite = m_helicopter.VisualSprite;
		m_propellerSprite = m_helicopter.PropellerSprite;
		m_helicopter.UpdatePosition = false;
		KillOnTouch = false;
		Targetable = false;
		CylinderSize = 3f;
		if (s_propellerTextureIndexes == null)
		{
			s_propellerTextureIndexes = new List<int>();
			foreach (string name in m_helicopter.PropellerTextureNames)
			{
				s_propellerTextureIndexes.Add(m_propellerSprite.atlas.GetIndexByName(name));
			}
		}
		if (s_textureIndexes == null)
		{
			TextureOverride = m_helicopter.TextureName;
			s_textureIndexes = new Dictionary<int, int>();
			foreach (int direction in s_textureDirections)
			{
				s_textureIndexes[direction] = m_visualSprite.atlas.GetIndexByName(TextureOverride + direction);
			}
		}
		if (s_path == null)
		{
			s_path = new NavMeshPath();
		}
		base.Initialize();
	}

	/// <summary>
	/// Runs on the first UpdateInternal call and needs Ruche to be set by then. Registering with
	/// the tower returns the ID that later staggers speed changes and reloads. InitializeStates
	/// must run before GetBomb, because GetBomb calls m_flyingState.ResetRotation.
	/// </summary>
	private void FinalizeInitialization()
	{
		HelicopterID = Ruche.AddHelicopter(this);
		ChangeSpeed(m_helicopter.FlyingSpeed);
		m_flyingObjectsParent.transform.localPosition = new Vector3(0f, Ruche.HighPositionReloading, 0f);
		InitializeStates();
		Ruche.UpdatePath();
		GetBomb();
		Units.Add(this);
		m_initialized = true;
	}

	private void InitializeStates()
	{
		m_reloadingState = new Reloading(this, Ruche, m_helicopter);
		m_reloadingState.FlyingParent = m_flyingObjectsParent;
		m_reloadingState.Speed = m_helicopter.GoingDownReloadingSpeed;
		m_turningState = new TurningInAir(this, Ruche, m_helicopter);
		m_flyingState = new Flying(this, Ruche, m_helicopter);
		m_flyingState.FlyingParent = m_flyingObjectsParent;
	}

	/// <summary>
	/// The first unit sets ReloadingTime and picks a new target, and the last unit clears the flag.
	/// While the flag is set, each unit that updates sees it in UpdateInternal and reloads too.
	/// </summary>
	private void Reload()
	{
		m_state = State.Reloading;
		m_reloadingState.Reset();
		ChangeSpeed(m_helicopter.FlyingSpeedLoading);
		if (IsFirst)
		{
			Ruche.ReloadingTime = true;
			Ruche.UpdateTarget();
			Ruche.StartAttacking();
		}
		if (IsLast)
		{
			Ruche.ReloadingTime = false;
		}
	}

	/// <summary>
	/// Returns false until the player's first move. It returns true in the Falling, Confusion and
	/// off-screen come-back cases, and otherwise returns UpdateMovement's result.
	/// </summary>
	public override bool UpdateInternal(bool stopMove)
	{
		if (!m_initialized)
		{
			FinalizeInitialization();
		}
		UpdateAnimations();
		UpdateLifeColor();
		UpdatePropeller();
		UpdateBombShadowAlpha();
		UpdateSpeed();
		if (!ClassicGameplay.Instance.FirstMoveDone)
		{
			return false;
		}
		if (m_state == State.Falling)
		{
			UpdateFalling();
			return true;
		}
		if (m_state == State.Confusion)
		{
			// Speed decays sharply toward zero while the craft bobs at 8 rad/s with amplitude 0.5
			// around the height stored by SetConfusion.
			FlyingSpeed = Mathf.Lerp(FlyingSpeed, 0f, Time.deltaTime * 30f);
			m_flyingObjectsParent.localPosition = m_confusingPosition + Vector3.up * Mathf.Sin(Time.time * 8f) * 0.5f;
			m_flyingState.UpdateInternal(stopMove: false);
			UpdateMovement();
			return true;
		}
		// While the tower is returning off-screen, only the flying animation runs; position is
		// left unchanged.
		if (Ruche.ComeBack && !Ruche.OnScreen)
		{
			m_flyingState.UpdateInternal(stopMove: false);
			return true;
		}
		if (m_state == State.None)
		{
			m_state = State.Attacking;
		}
		if (!m_isAttacking)
		{
			StartAttack();
		}
		if (Ruche.ReloadingTime)
		{
			StartReloading();
			Reload();
		}
		if (m_state == State.Attacking)
		{
			m_flyingState.UpdateInternal(stopMove: true);
			// UpdateAttacking returns true once this unit's bomb is gone and it has passed
			// PercentReload; only the first unit turns that into a group reload.
			if (UpdateAttacking() && IsFirst)
			{
				Reload();
				Ruche.StartReloading();
			}
		}
		else if (m_state == State.Reloading)
		{
			// Staggered start set by StartReloading; for example, ID 3 with a delay of 0.2 waits
			// 0.6 s.
			if (m_startingReloadingTimer > 0f)
			{
				m_startingReloadingTimer -= Time.deltaTime;
			}
			else if (m_reloadingState.UpdateInternal())
			{
				if (IsFirst)
				{
					Ruche.WaveAttacked = false;
				}
				m_state = State.Attacking;
			}
		}
		UpdateCurve();
		return UpdateMovement();
	}

	/// <summary>
	/// m_bombGotTimer starts at 0.75 in GetBomb. Alpha stays 0 while the timer is above 0.63, then
	/// follows 0.5 - timer/0.63; for example, 0.1 gives about 0.34, approaching 0.5 near zero.
	/// </summary>
	private void UpdateBombShadowAlpha()
	{
		if (m_bullet != null && !BombLaunched && m_bombGotTimer > 0f)
		{
			if (m_bombGotTimer > 0.63f)
			{
				m_bombShadowSprite.color = new Color(1f, 1f, 1f, 0f);
			}
			else
			{
				m_bombShadowSprite.color = new Color(1f, 1f, 1f, 0.5f - m_bombGotTimer / 0.63f);
			}
			m_bombGotTimer -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Over the 0.75 s timer, the color moves toward full tint at the 0.375 mark, then back to
	/// white. At the start (0.75) the first branch's t is 0.5, so the tint begins half applied.
	/// </summary>
	private void UpdateLifeColor()
	{
		if (m_colorTimer > 0f)
		{
			if (m_colorTimer < 0.375f)
			{
				m_propellerSprite.color = Color.Lerp(Color.white, m_coloration, 2f * m_colorTimer / 0.75f);
				m_visualSprite.color = m_propellerSprite.color;
			}
			else
			{
				m_propellerSprite.color = Color.Lerp(m_coloration, Color.white, (m_colorTimer - 0.375f) / 0.75f);
				m_visualSprite.color = m_propellerSprite.color;
			}
			m_colorTimer -= Time.deltaTime;
		}
	}

	private void StartReloading()
	{
		m_startingReloadingTimer = (float)HelicopterID * Ruche.DelayBetweenHelicoptersReloading;
	}

	/// <summary>
	/// Copies the logical Position onto the GameObject after movement; a bomb not yet dropped is
	/// kept at the shell anchor.
	/// </summary>
	public override void LateUpdate()
	{
		m_helicopter.transform.position = Position;
		if (m_bullet != null && !BombLaunched)
		{
			m_bullet.transform.position = m_shellParent.position;
		}
	}

	/// <summary>
	/// Stores the target speed and a deadline of ID × DelayBetweenHelicopters × waitCoef; for
	/// example, ID 2, delay 0.4 and coef 1 give 0.8 s. Calling this every frame, as UpdateCurve
	/// does for followers, restarts the deadline each time, so those units mostly reach speed
	/// through the per-frame lerp.
	/// </summary>
	private void ChangeSpeed(float newSpeed, float waitCoef = 1f)
	{
		m_newSpeed = newSpeed;
		m_changingSpeedTimer = (float)HelicopterID * m_helicopter.DelayBetweenHelicopters * waitCoef;
		FlyingSpeed = Mathf.Lerp(FlyingSpeed, m_newSpeed, Time.deltaTime);
	}

	/// <summary>
	/// Eases toward m_newSpeed each frame and snaps to it once the deadline passes; the exact
	/// comparison stops the work only after that snap.
	/// </summary>
	private void UpdateSpeed()
	{
		if (FlyingSpeed != m_newSpeed)
		{
			m_changingSpeedTimer -= Time.deltaTime;
			FlyingSpeed = Mathf.Lerp(FlyingSpeed, m_newSpeed, Time.deltaTime);
			if (m_changingSpeedTimer < 0f)
			{
				FlyingSpeed = m_newSpeed;
			}
		}
	}

	/// <summary>
	/// The first call sets up the death: sound, random values, and a fast turn (radius 28, a third
	/// of a second per circle). Every call then lifts the body by a target offset of 10 × (1 +
	/// heightLeftRatio). For example, viewport y 0.6 gives a ratio of 0.5 and an offset of 15.
	/// Shadows fade with the same ratio.
	/// </summary>
	private void UpdateFalling()
	{
		if (m_bullet == null)
		{
			Debug.DrawRay(Position, Vector3.up, Color.blue, 10f);
		}
		if (!m_deathInitialized)
		{
			AudioController.Play("Fol_Veh_Hive_Fly_Death");
			m_deathInitialized = true;
			m_deathPosition = Position;
			Vector3 fromReloadingPosition = Position - Ruche.ReloadingPosition;
			ChangeSpeed(m_helicopter.FlyingSpeedFallingDeath);
			m_randomArea = new Vector3(UnityEngine.Random.Range(0f - m_helicopter.RandomDyingAreaWidth, m_helicopter.RandomDyingAreaWidth), 0f, UnityEngine.Random.Range(0f - m_helicopter.RandomDyingAreaHeight, m_helicopter.RandomDyingAreaHeight));
			// The integer Range excludes its maximum, so this yields -1 or 0, and 0 is then mapped
			// to 1.
			m_rotationSide = UnityEngine.Random.Range(-1, 1);
			if (m_rotationSide != -1)
			{
				m_rotationSide = 1;
			}
			m_targetPosition = (Ruche.GetTargetPosition() - Position).normalized * 30f;
			m_turningState.Reset();
			m_turningState.Radius = 28f;
			m_turningState.TimePerCircle = 0.33333334f;
			m_flyingState.ChangeSide = 1;
		}
		float y = Camera.main.WorldToViewportPoint(m_flyingObjectsParent.transform.position).y;
		y = Mathf.Clamp(y, 0f, 1.2f);
		float heightLeftRatio = 1f - y / 1.2f;
		m_flyingObjectsParent.transform.localPosition = Vector3.Lerp(m_flyingObjectsParent.transform.localPosition, m_flyingObjectsParent.transform.localPosition + Vector3.up * 10f * (1f + heightLeftRatio), Time.deltaTime * m_helicopter.FallingSpeed);
		// Once the body has risen 1.2 viewport heights, it is off the top of the screen and is
		// destroyed.
		if (y >= 1.2f)
		{
			Debug.DrawRay(Position, Vector3.up, Color.red, 10f);
			DeadEnd();
			return;
		}
		m_helicopter.Shadow.GetComponent<exSprite>().color = new Color(1f, 1f, 1f, heightLeftRatio * 0.3f);
		if (m_bullet != null && !BombLaunched)
		{
			m_bullet.transform.Find("Shadow").GetComponent<exSprite>().color = new Color(1f, 1f, 1f, heightLeftRatio * 0.3f);
		}
		m_turningState.CenterPosition = Position;
		m_turningState.UpdateInternal();
		m_flyingState.UpdateInternal(stopMove: false);
		UpdateMovement();
	}

	/// <summary>
	/// Shooting starts when the leader has passed the first corner and this unit is either far
	/// enough along the curve or within (ShootDistanceMax × DistanceShoot)². With the defaults 9
	/// and 1.75, that is about 248. Spacing then scales with the tower-to-target distance over 55,
	/// capped at 1; for example, 27.5 gives 0.5.
	/// </summary>
	private bool CheckReadyStartShoot()
	{
		if (!Ruche.StartShoot && !BombLaunched && Ruche.FirstHelicopter.CurvePercent > Ruche.PercentFirstCorner && (CurvePercent > Ruche.PercentTargetPlayerOnCurve || (Ruche.GetTargetPosition() - Position).sqrMagnitude < m_helicopter.ShootDistanceMax * m_helicopter.ShootDistanceMax * m_helicopter.DistanceShoot * m_helicopter.DistanceShoot))
		{
			float targetDistance = (Ruche.GetTargetPosition() - Ruche.Position).magnitude;
			Ruche.SpaceBetweenHelicoptersCoefficient = Mathf.Min(1f, targetDistance / 55f);
			return true;
		}
		return false;
	}

	private bool UpdateAttacking()
	{
		if (CheckReadyStartShoot())
		{
			Ruche.StartShoot = true;
		}
		if (Ruche.StartShoot && !BombLaunched)
		{
			if (!m_waitingToLaunch)
			{
				// Each unit flies a countdown distance before dropping, which staggers the drops
				// along the chain. For example, spacing 7, ID 3 and coefficient 0.5 give 21 units;
				// UpdateMovement reduces it as the unit moves.
				m_launchingBombDistance = m_helicopter.DistanceBetweenHelicopters * (float)HelicopterID * 2f * Ruche.SpaceBetweenHelicoptersCoefficient;
				ChangeSpeed(m_helicopter.BeforeShootingSpeed);
				m_waitingToLaunch = true;
				m_waitingForSpeed = true;
			}
			else if (m_launchingBombDistance < 0f)
			{
				Vector3 randomShoot = new Vector3(UnityEngine.Random.Range(0f - m_helicopter.RandomShootAreaWidth, m_helicopter.RandomShootAreaWidth), 0f, UnityEngine.Random.Range(0f - m_helicopter.RandomShootAreaHeight, m_helicopter.RandomShootAreaHeight));
				randomShoot = s_semiLeft * randomShoot;
				LaunchBomb(randomShoot);
				m_waitingToLaunch = false;
				// A unit that is both first and last takes only this branch, so for it
				// EndAttacking is not called here.
				if (IsLast)
				{
					Ruche.StartShoot = false;
				}
				else if (IsFirst)
				{
					Ruche.EndAttacking();
				}
			}
		}
		// Cruise speed returns only after the last unit has cleared StartShoot.
		if (m_waitingForSpeed && !Ruche.StartShoot)
		{
			ChangeSpeed(m_helicopter.FlyingSpeed);
			m_waitingForSpeed = false;
		}
		// Resetting CurvePercent starts the next lap of the curve.
		if (BombLaunched && CurvePercent > m_helicopter.PercentReload)
		{
			CurvePercent = 0f;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The leader aims at the tower's curve, and followers aim at their parent. Speed bands use
	/// squared distance; with spacing 7 (49): above 98 means 1.2×, below 0.125 means 0.3×, below
	/// 24.5 means 0.8×, and otherwise the parent's speed.
	/// </summary>
	private void UpdateCurve()
	{
		if (IsFirst)
		{
			Destination = Ruche.GetCurvePosition(this, 0f);
			return;
		}
		float parentDistanceSqr = (Position - Parent.Position).sqrMagnitude;
		Destination = Parent.Position;
		if (parentDistanceSqr > DistanceBetweenHelicoptersSqr * 2f)
		{
			ChangeSpeed(Parent.FlyingSpeed * 1.2f);
		}
		else if (parentDistanceSqr < 0.125f)
		{
			ChangeSpeed(Parent.FlyingSpeed * 0.3f, 0.1f);
		}
		else if (parentDistanceSqr < DistanceBetweenHelicoptersSqr * 0.5f)
		{
			ChangeSpeed(Parent.FlyingSpeed * 0.8f, 0.2f);
		}
		else
		{
			ChangeSpeed(Parent.FlyingSpeed);
		}
	}

	public bool UpdateMovement()
	{
		float clampedDeltaTime = Mathf.Min(0.032f, Time.deltaTime);
		// Blends the new offset with the previous direction; with the 0.032 clamp and coefficient
		// 12, up to about 38% of the old direction is kept. Zeroing y keeps movement on the ground
		// plane.
		m_direction = Vector3.Lerp(Destination - Position, m_direction, clampedDeltaTime * m_helicopter.SmoothCoefficient);
		m_direction.y = 0f;
		// Counts as arrived; the leader then advances its curve progress.
		if (m_direction.sqrMagnitude < 0.05f)
		{
			if (IsFirst)
			{
				Ruche.IncrementCurvePercent(this);
			}
			return false;
		}
		float distanceToDestination = (Destination - Position).magnitude;
		// Distance for this frame, for example SoldierSpeed × 0.016 × FlyingSpeed; the clamp caps
		// it after long frames.
		float step = TeamInformation.SoldierSpeed * clampedDeltaTime * FlyingSpeed;
		if (step <= distanceToDestination)
		{
			UpdateTexture();
			Vector3 position = Position;
			Vector3 moveDirection = m_direction.normalized;
			Position.x += step * moveDirection.x;
			Position.y = 0f;
			Position.z += step * moveDirection.z;
			// Feeds the bomb-drop countdown set in UpdateAttacking.
			if (Ruche.StartShoot)
			{
				m_launchingBombDistance -= (position - Position).magnitude;
			}
			return true;
		}
		// The step would reach the destination, so the leader advances the curve and false is
		// returned.
		if (IsFirst)
		{
			Ruche.IncrementCurvePercent(this);
		}
		Vector3 position2 = Position;
		Position.x += step * m_direction.x;
		Position.y = 0f;
		Position.z += step * m_direction.z;
		return false;
	}

	/// <summary>
	/// Spawns a pooled shell at the shell anchor and detaches it; LateUpdate then keeps it at the
	/// anchor until launch. The unit's own shadow is hidden while it carries the bomb, and the bomb
	/// shadow starts invisible and fades in through UpdateBombShadowAlpha.
	/// </summary>
	public void GetBomb()
	{
		m_flyingState.ResetRotation();
		BombLaunched = false;
		m_helicopter.Shadow.SetActive(value: false);
		ChangeSpeed(m_helicopter.FlyingSpeedLoaded);
		m_bullet = PoolManager.Spawn(Resources.Load("Soldiers/HeliShell") as GameObject);
		m_bullet.transform.parent = m_shellParent;
		m_bullet.transform.localPosition = Vector3.zero;
		m_bullet.transform.parent = null;
		m_shell = m_bullet.GetComponent<ShellFieldBehavior>();
		m_shell.EmitterMacroIndex = Ruche.Squad.MacroItemInformations.MacroTileIndex;
		m_bombGotTimer = 0.75f;
		m_bombShadowSprite = m_shell.Shadow.GetComponent<exSprite>();
		m_bombShadowSprite.color = new Color(1f, 1f, 1f, 0f);
	}

	/// <summary>
	/// The target is the current position plus the rotated random offset plus the smoothed
	/// direction × DistanceShootInDirection. Only the leader also stores the resulting direction on
	/// the tower.
	/// </summary>
	public void LaunchBomb(Vector3 randomShoot)
	{
		m_flyingState.ChangeSide = 1;
		BombLaunched = true;
		AudioController.Play("Fight_Veh_Hive_Bomb_Drop_Rnd");
		m_currentRandomMove = 20f * m_helicopter.RandomHeightAmplitude;
		m_shell.Damage = m_helicopter.ShootDamage;
		m_shell.DamagingArea = m_helicopter.DamagingAreaRadius;
		m_bullet.transform.parent = null;
		m_helicopter.Shadow.SetActive(value: true);
		Vector3 bombTarget;
		if (IsFirst)
		{
			bombTarget = Position + randomShoot + m_direction * m_helicopter.DistanceShootInDirection;
			Ruche.ShootDirection = bombTarget - Position;
		}
		else
		{
			bombTarget = Position + randomShoot + m_direction * m_helicopter.DistanceShootInDirection;
		}
		m_shell.EnableFall(bombTarget, m_helicopter.BombAnimationDuration, m_helicopter);
	}

	public override void Stop()
	{
	}

	/// <summary>
	/// Setting Position and Destination together gives UpdateMovement a zero offset, so the unit
	/// stays put until a real destination is given.
	/// </summary>
	public override void InitializePosition(Vector3 position)
	{
		base.GameObject.transform.position = position;
		base.Position = position;
		base.Destination = position;
	}

	public override void Shoot()
	{
	}

	/// <summary>
	/// Cycles propeller frames at 20 per real second, independent of time scale; for example, 4
	/// frames at 1.3 s gives frame 26 % 4 = 2.
	/// </summary>
	private void UpdatePropeller()
	{
		int textureIndex = (int)(Time.realtimeSinceStartup * 20f) % s_propellerTextureIndexes.Count;
		if (textureIndex != m_propellerTextureIndex)
		{
			m_propellerSprite.SetSprite(m_visualSprite.atlas, s_propellerTextureIndexes[textureIndex]);
			m_propellerTextureIndex = textureIndex;
		}
	}

	/// <summary>
	/// The heading from atan2(x, z) is shifted by -π/4 and re-evaluated only after it changes by
	/// π/8 or more. It maps to one of five frames plus an optional flip. For example, moving along
	/// +x gives π/2 - π/4 = π/4, which falls between π/8 and 3π/8 and selects frame 5, unflipped.
	/// </summary>
	private void UpdateTexture()
	{
		Vector3 toDestination = Destination - Position;
		float angle = Mathf.Atan2(toDestination.x, toDestination.z) + -0.7853982f;
		if (!(Mathf.Abs(m_lastAngle - angle) < (float)Math.PI / 8f))
		{
			m_lastAngle = angle;
			int textureDirection = 1;
			bool flipped = false;
			if (angle < -(float)Math.PI)
			{
				angle += (float)Math.PI * 2f;
			}
			if (angle >= 0f)
			{
				if (angle < (float)Math.PI / 8f)
				{
					textureDirection = 6;
				}
				else if (angle < (float)Math.PI * 3f / 8f)
				{
					textureDirection = 5;
				}
				else if (angle < (float)Math.PI * 5f / 8f)
				{
					textureDirection = 8;
					flipped = true;
				}
				else if (angle < (float)Math.PI * 7f / 8f)
				{
					textureDirection = 1;
					flipped = true;
				}
				else
				{
					textureDirection = 2;
				}
			}
			else if (angle > -(float)Math.PI / 8f)
			{
				textureDirection = 6;
			}
			else if (angle > -(float)Math.PI * 3f / 8f)
			{
				textureDirection = 5;
				flipped = true;
			}
			else if (angle > -(float)Math.PI * 5f / 8f)
			{
				textureDirection = 8;
			}
			else if (angle > -(float)Math.PI * 7f / 8f)
			{
				textureDirection = 1;
			}
			else
			{
				textureDirection = 2;
			}
			if (m_visualSprite != null)
			{
				m_visualSprite.SetSprite(m_visualSprite.atlas, s_textureIndexes[textureDirection]);
				if (flipped != m_visualSprite.isHFlipped)
				{
					m_visualSprite.HFlip();
				}
			}
		}
	}

	/// <summary>
	/// Unlinks this unit from the chain. A son of the leader becomes leader and keeps its curve
	/// progress; a parent of the last unit becomes last. The son also takes this unit's ID.
	/// </summary>
	private void RemoveFromFamily()
	{
		Ruche.Helicopters.Remove(this);
		if (IsFirst && Son != null)
		{
			Ruche.FirstHelicopter = Son;
			Son.IsFirst = true;
			Son.CurvePercent = CurvePercent;
		}
		else if (IsLast && Parent != null)
		{
			Ruche.LastHelicopter = Parent;
			Parent.IsLast = true;
		}
		if (Son != null)
		{
			Son.Parent = Parent;
			Son.HelicopterID = HelicopterID;
		}
		if (Parent != null)
		{
			Parent.Son = Son;
		}
	}

	/// <summary>
	/// Each direction component is drawn from [-1, 0.5), and the destination is placed 100 units
	/// along that direction.
	/// </summary>
	public void SetConfusion()
	{
		EndOfLife = true;
		m_state = State.Confusion;
		m_direction = new Vector3(UnityEngine.Random.Range(-1f, 0.5f), 0f, UnityEngine.Random.Range(-1f, 0.5f));
		FlyingSpeed = 1.5f;
		m_confusingPosition = m_flyingObjectsParent.transform.localPosition;
		Destination = Position + m_direction.normalized * 100f;
		m_flyingState.BackToZero();
	}

	/// <summary>
	/// Leaving the chain first lets followers retarget before confusion starts. After 1.35 s the
	/// coroutine switches the unit to Falling.
	/// </summary>
	protected override void InternalKill()
	{
		EndOfLife = true;
		RemoveFromFamily();
		SetConfusion();
		ClassicGameplay.Instance.StartCoroutine(KillCoroutine());
	}

	private IEnumerator KillCoroutine()
	{
		yield return new WaitForSeconds(1.35f);
		Units.Remove(this);
		m_state = State.Falling;
		m_deathInitialized = false;
		m_deathTimer = 0f;
	}

	/// <summary>
	/// Destroys a bomb still being carried, disposes the animations, and removes the unit from its
	/// squad before destroying the GameObject.
	/// </summary>
	private void DeadEnd()
	{
		if (m_bullet != null && !BombLaunched)
		{
			UnityEngine.Object.Destroy(m_bullet);
		}
		foreach (UnitAnimation animation in Animations)
		{
			animation.Dispose();
		}
		Animations.Clear();
		Ruche.CheckLoopSound(this);
		Squad.ComputeCenterOfMass();
		Squad.Remove(this);
		OnKillArmoredUnit();
		ResetColorVehicle();
		UnityEngine.Object.Destroy(GameObject);
	}

	/// <summary>
	/// Ensures a bomb exists, then detonates it in place with zero damage and zero area.
	/// </summary>
	private void Explode()
	{
		if (m_bullet == null || BombLaunched)
		{
			GetBomb();
		}
		m_bullet.transform.parent = m_flyingObjectsParent;
		m_bullet.transform.localPosition = Vector3.zero;
		m_shell.Damage = 0;
		m_shell.DamagingArea = 0f;
		m_shell.enabled = true;
		m_shell.Explode();
		m_bullet.transform.parent = null;
	}

	/// <summary>
	/// Bumps the flying height and adds at most one hit animation at a time.
	/// </summary>
	protected override void InternalHit()
	{
		m_flyingState.UpMove(m_helicopter.LaunchingHeightGain);
		if (GetAnimation<UnitAnimationHit>() == null)
		{
			Animations.Add(new UnitAnimationHit("Hit"));
		}
	}

	private struct TextureInfos
	{
		public int Direction;

		public int Damage;

		public int Selected;

		public int Team;

		/// <summary>
		/// Packs the fields as decimal digits, assuming each is 0–9; for example, Direction 5,
		/// Damage 1, Selected 0 and Team 2 give 2015.
		/// </summary>
		public int GetValue()
		{
			return Direction + Damage * 10 + Selected * 100 + Team * 1000;
		}
	}

	private enum State
	{
		None,
		Attacking,
		Reloading,
		Falling,
		Confusion
	}
}
