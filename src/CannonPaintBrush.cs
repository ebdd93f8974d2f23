/*
 * A boss cannon whose brush arm spins the boss body through one full turn, painting the ground and
 * hitting soldiers. Setting ShootTarget starts the cycle, and UpdateInternal drives it from
 * Loading to Shooting and back to None. The Loading coroutine aims the body and extends the arms,
 * UpdateShooting does the per-frame spin and hit test, and the EndShooting coroutine retracts the
 * arms and clears the state. Each spin records a TrailData of timed splash points, and Unity's
 * Update keeps those points dangerous for TrailDuration seconds, separately from the spin. The
 * UpgradeC variant also spawns geysers evenly spaced around the turn. Initialize must run before
 * any update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CannonPaintBrush : BossCannonMonoBehavior
{
	public enum AnimationState
	{
		None,
		Loading,
		Shooting
	}

	/// <summary>
	/// One painted point and the time it was painted; it hits units until StartTimer +
	/// TrailDuration.
	/// </summary>
	private class SplashData
	{
		public Vector3 Position;

		public float StartTimer;
	}

	/// <summary>
	/// The painted trail of one spin. Duration is filled in by EndShooting with the spin's length,
	/// so the whole record outlives its last splash by no more than TrailDuration.
	/// </summary>
	private class TrailData
	{
		public Vector3 Position;

		public float StartTimer;

		public float Duration;

		public readonly List<SplashData> SplashPositions = new List<SplashData>();

		/// <summary>
		/// Horizontal unit direction from the body to the brush at the moment the spin began.
		/// </summary>
		public Vector3 BaseDirection;

		public bool CircleFinished;
	}

	private const float PoisonCollisionCooldown = 0.5f;

	private const float UpgradeCLateralDistance = 45f;

	public GameObject Brush;

	public GameObject BrushArm0;

	public GameObject BrushArm1;

	public GameObject BrushArm2;

	public GameObject BrushArm3;

	public GameObject BrushArm3Bis;

	public GameObject BrushArm4;

	public GameObject BrushChild;

	public GameObject BrushChildEvolved;

	public float DurationBeforeTurn = 0.5f;

	public float RotationSpeed;

	private GameObject CurrentBrushChild;

	/// <summary>
	/// Countdown between trail collision passes in Update; reset to 0.5 after each pass.
	/// </summary>
	private float PoisonTimer = 0.2f;

	public float TrailDuration = 15f;

	public int UpgradeCGeyzerCount = 12;

	public float UpgradeCSpeed = 100f;

	private float logTimer;

	private Vector3 m_baseForward;

	private Vector3 m_baseUp;

	private float m_bodyRot;

	private BossGenericMonoBehavior m_bossMonoBehavior;

	private int m_currentGeyzerCount;

	private TrailData m_currentTrailData;

	private Vector3[] m_curvePositionsArray;

	private List<Vector3> m_curveWaypoints = new List<Vector3>();

	/// <summary>
	/// Seconds between painted marks. At 60 fps the countdown goes 0.025, 0.0083, -0.0083, so a
	/// mark is painted every second frame.
	/// </summary>
	private float m_deadMarkDuration = 0.025f;

	private float m_deadMarkTimer;

	private bool m_endShooting;

	/// <summary>
	/// Live geysers in creation order, so the oldest is the first one dequeued and destroyed.
	/// </summary>
	private readonly Queue<GameObject> m_geysers = new Queue<GameObject>();

	private bool m_initialized;

	private bool m_loading;

	private Vector3 m_shootDirection;

	private float m_startBodyRot;

	private AnimationState m_state;

	private readonly List<TrailData> m_trailCenters = new List<TrailData>();

	private Unit m_unit;

	private Unit m_unitTarget;

	private Vector3 m_upgradeCBaseLocalPosition;

	private Quaternion m_upgradeCBaseLocalRotation;

	private Vector3 m_upgradeCBasePosition;

	private Vector3 m_upgradeCBaseRotation;

	private Vector3 m_upgradeCBrushBaseRotation;

	private float m_upgradeCCurrentDistance;

	private float m_upgradeCShootDistance;

	private float m_upgradeCTotalDistance;

	/// <summary>
	/// Only records the target and requests loading; the next UpdateInternal starts the Loading
	/// coroutine.
	/// </summary>
	public override Unit ShootTarget
	{
		set
		{
			this.m_unitTarget = value;
			this.m_state = AnimationState.Loading;
		}
	}

	public override string Name
	{
		get
		{
			return "Boss_initiale_8";
		}
	}

	public override void PlayUpgradeSound()
	{
		AudioController.Play("Fol_Boss_PaintBrush_Upgrade");
	}

	/// <summary>
	/// CurrentBrushChild switches at once, so painting and collision use the evolved brush while
	/// the base brush is still shrinking to zero scale.
	/// </summary>
	public override IEnumerator UpgradeCannon(bool isInGame)
	{
		float timer = 0.5f;
		if (!isInGame)
		{
			AudioController.Play("Gui_Boss_Menu_Upgrade_PaintBrush_OUT");
		}
		this.BrushChildEvolved.SetActive(true);
		TweenScale.Begin(this.BrushChild.gameObject, timer, Vector3.zero);
		this.CurrentBrushChild = this.BrushChildEvolved;
		yield return new WaitForSeconds(timer);
		this.BrushChild.SetActive(false);
	}

	/// <summary>
	/// Mirrors UpgradeCannon: the base brush is shown and scaled back to one, becomes the current
	/// brush, and the evolved one is hidden after 0.5 s.
	/// </summary>
	public override IEnumerator UpgradeCannonReversed()
	{
		AudioController.Play("Gui_Boss_Menu_Upgrade_PaintBrush_IN");
		float timer = 0.5f;
		this.BrushChild.SetActive(true);
		TweenScale.Begin(this.BrushChild.gameObject, timer, Vector3.one);
		this.CurrentBrushChild = this.BrushChild;
		yield return new WaitForSeconds(timer);
		this.BrushChildEvolved.SetActive(false);
	}

	/// <summary>
	/// Returns true when the cannon is idle (or not initialized) and false while loading, shooting
	/// or retracting. The m_loading flag keeps the Loading coroutine from being started again every
	/// frame.
	/// </summary>
	public override bool UpdateInternal()
	{
		if (!this.m_initialized)
		{
			Logger.LogError("PaintBrush not initialized");
			return true;
		}
		if (this.m_state == AnimationState.Loading && !this.m_loading)
		{
			base.StartCoroutine(Loading());
		}
		if (this.m_state == AnimationState.Shooting)
		{
			this.UpdateShooting();
		}
		if (this.m_state != AnimationState.None)
		{
			return false;
		}
		return true;
	}

	private void UpdateShooting()
	{
		// Set while EndShooting runs, so the retraction is not disturbed by further spinning,
		// painting or hits.
		if (this.m_endShooting)
		{
			return;
		}
		bool isUpgradeC = base.CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC;
		this.UpdateShootMove();
		if (isUpgradeC)
		{
			this.UpdateUpgradeCShootMove();
		}
		if (this.m_deadMarkTimer <= 0f)
		{
			this.UpdatePaintTrail();
			this.m_deadMarkTimer = this.m_deadMarkDuration;
		}
		this.m_deadMarkTimer -= Time.deltaTime;
		this.UpdateCollision();
		// The absolute difference detects a full turn whichever way AngleSign spins the body.
		if (Mathf.Abs(this.m_bodyRot - this.m_startBodyRot) >= 360f)
		{
			this.m_endShooting = true;
			base.StartCoroutine(EndShooting());
		}
	}

	private void UpdateUpgradeCShootMove()
	{
		// turnProgress runs from 0 to 1 over the turn. With 12 geysers the interval is about
		// 0.083, so a geyser appears once progress passes roughly 30°, 60°, and so on, at most one
		// per frame.
		float turnProgress = Mathf.Abs(this.m_bodyRot - this.m_startBodyRot) / 360f;
		float geyserInterval = 1f / (float)this.UpgradeCGeyzerCount;
		if (turnProgress - geyserInterval * (float)this.m_currentGeyzerCount > geyserInterval)
		{
			Vector3 position = this.CurrentBrushChild.transform.position;
			position.y = 0f;
			this.CreateGeyser(position);
			this.m_currentGeyzerCount++;
		}
	}

	private void CreateGeyser(Vector3 position)
	{
		// At most 25 geysers stay alive; the oldest is destroyed before a new one is added.
		if (this.m_geysers.Count >= 25)
		{
			UnityEngine.Object.Destroy(this.m_geysers.Dequeue());
		}
		GameObject geyserPrefab = Resources.Load("Field/geyser") as GameObject;
		GameObject geyser = UnityEngine.Object.Instantiate(geyserPrefab, position, Quaternion.identity) as GameObject;
		// A random start delay of 0 to 5 seconds keeps the geysers from starting together.
		geyser.GetComponentInChildren<StartScriptBehavior>().StartDelay = UnityEngine.Random.Range(0f, 5f);
		this.m_geysers.Enqueue(geyser);
	}

	private void UpdateShootMove()
	{
		// The body is set to the current angle before the angle advances, so the rendered yaw lags
		// the counter by one frame. The brush rolls about its local z at five times the body's
		// rate.
		this.m_bossMonoBehavior.Body.transform.rotation = Quaternion.Euler(0f, this.m_bodyRot, 0f);
		this.m_bodyRot += Time.deltaTime * this.RotationSpeed * base.AngleSign;
		Transform brushTransform = this.CurrentBrushChild.transform;
		Vector3 brushEulerAngles = brushTransform.localRotation.eulerAngles;
		brushTransform.localRotation = Quaternion.Euler(brushEulerAngles.x, brushEulerAngles.y, brushEulerAngles.z + base.AngleSign * this.RotationSpeed * 5f * Time.deltaTime);
	}

	private void Update()
	{
		// Runs on every frame regardless of the animation state, so trails keep hitting units
		// after the spin has ended.
		if (this.m_trailCenters.Count != 0)
		{
			// Example: a spin that starts at t=10 and lasts 4 s, with TrailDuration 15, is dropped
			// after t=29, when the splash painted at about t=14 expires.
			this.m_trailCenters.RemoveAll((TrailData center) => Time.time > center.StartTimer + this.TrailDuration + center.Duration);
			if (this.PoisonTimer <= 0f)
			{
				this.UpdateTrailCollision();
				this.PoisonTimer = 0.5f;
			}
			else
			{
				this.PoisonTimer -= Time.deltaTime;
			}
		}
	}

	private void UpdateTrailCollision()
	{
		if (PowerUpsManager.Instance.PowerUpActual != PowerUpsManager.PowerUpsType.Invincibility)
		{
			List<Squad> squads = SoldiersManager.Instance.GetSquads(0);
			foreach (Squad squad in squads)
			{
				foreach (Unit unit in squad.Units)
				{
					this.m_trailCenters.ForEach(delegate(TrailData center)
					{
						center.SplashPositions.ForEach(delegate(SplashData splash)
						{
							// Each splash expires on its own. The squared threshold of 50 means a
							// horizontal radius of about 7.07. A unit near several live splashes
							// is hit once for each of them in a single pass.
							if (splash.StartTimer + this.TrailDuration >= Time.time)
							{
								float distanceWithoutYSq = GenericTool.GetDistanceWithoutYSq(splash.Position, unit.Position);
								if (distanceWithoutYSq < 50f)
								{
									unit.Hit(1000);
								}
							}
						});
					});
				}
			}
		}
	}

	/// <summary>
	/// Returns the angle of direction from the center's BaseDirection in [0, 360). With
	/// BaseDirection +x, direction +z gives 90 and direction -z gives -90, which becomes 270.
	/// </summary>
	private static float GetAngle(Vector3 direction, TrailData center)
	{
		Vector3 perpendicular = Vector3.Cross(Vector3.up, direction);
		Vector3 baseDirection = center.BaseDirection;
		float unsignedAngle = Vector3.Angle(baseDirection, direction);
		float sign = Mathf.Sign(Vector3.Dot(baseDirection, perpendicular));
		float angle = sign * unsignedAngle;
		if (angle < 0f)
		{
			angle += 360f;
		}
		return angle;
	}

	/// <summary>
	/// Creates the record for the spin about to start and makes it the target of later splashes.
	/// </summary>
	private void AddTrailData()
	{
		Transform brushTransform = this.CurrentBrushChild.transform;
		Vector3 brushOffset = brushTransform.position - this.m_bossMonoBehavior.Body.transform.position;
		brushOffset.y = 0f;
		TrailData newCenter = new TrailData
		{
			Position = this.m_bossMonoBehavior.Body.transform.position,
			BaseDirection = brushOffset.normalized,
			StartTimer = Time.time
		};
		this.m_trailCenters.Add(newCenter);
		this.m_currentTrailData = newCenter;
	}

	private void UpdateCollision()
	{
		if (PowerUpsManager.Instance.PowerUpActual != PowerUpsManager.PowerUpsType.Invincibility)
		{
			List<Squad> squads = SoldiersManager.Instance.GetSquads(0);
			// The bounds are the collider's world-space box, so the test is box containment rather
			// than the capsule shape.
			CapsuleCollider brushCollider = this.CurrentBrushChild.GetComponent<CapsuleCollider>();
			foreach (Squad squad in squads)
			{
				foreach (Unit unit in squad.Units)
				{
					if (brushCollider.bounds.Contains(unit.Position))
					{
						unit.Hit(1000);
					}
				}
			}
		}
	}

	private void UpdatePaintTrail()
	{
		Vector3 position = this.CurrentBrushChild.transform.position;
		// The mark sits just above the ground. The stored splash keeps this height, but trail
		// collision ignores Y anyway.
		position.y = 0.1f;
		// The integer overload of Random.Range excludes its maximum, so the size is 15 or 16.
		SoldiersManager.Instance.AddDeadMark(position, UnityEngine.Random.Range(15, 17), false, GameTools.EnemyColor, this.TrailDuration);
		if (this.m_currentTrailData != null)
		{
			this.m_currentTrailData.SplashPositions.Add(new SplashData
			{
				Position = position,
				StartTimer = Time.time
			});
		}
	}

	private IEnumerator EndShooting()
	{
		AudioController.Stop("Fight_Boss_PaintBrush_Roll_Basic_Lp");
		AudioController.Play("Fol_Boss_PaintBrush_Anim_Stopping");
		// Relies on the trail record created by InitShootVariables during Loading.
		this.m_currentTrailData.Duration = Time.time - this.m_currentTrailData.StartTimer;
		yield return new WaitForSeconds(0.1f);
		// The arms retract in roughly the reverse order that Loading extended them.
		Vector3 arm3Position = this.BrushArm3.transform.localPosition;
		TweenPosition.Begin(this.BrushArm3, 0.25f, new Vector3(-2.45f, arm3Position.y, arm3Position.z));
		Vector3 arm3BisPosition = this.BrushArm3Bis.transform.localPosition;
		TweenPosition.Begin(this.BrushArm3Bis, 0.25f, new Vector3(-1.7f, arm3BisPosition.y, arm3BisPosition.z));
		yield return new WaitForSeconds(0.25f);
		TweenRotation.Begin(this.BrushArm0, 0.25f, Quaternion.identity);
		yield return new WaitForSeconds(0.1f);
		TweenRotation.Begin(this.BrushArm4, 0.25f, Quaternion.identity);
		yield return new WaitForSeconds(0.1f);
		Vector3 arm2Position = this.BrushArm2.transform.localPosition;
		TweenPosition.Begin(this.BrushArm2, 0.25f, new Vector3(arm2Position.x, arm2Position.y, 1f));
		yield return new WaitForSeconds(0.1f);
		Vector3 arm1Position = this.BrushArm1.transform.localPosition;
		TweenPosition.Begin(this.BrushArm1, 0.25f, new Vector3(arm1Position.x, arm1Position.y, 1f));
		yield return new WaitForSeconds(0.25f);
		// Clearing the trail reference stops splashes from being attached to the finished spin.
		// State goes to None only after the retraction, so UpdateInternal reports idle only then.
		this.m_currentTrailData = null;
		this.m_endShooting = false;
		this.m_state = AnimationState.None;
	}

	private IEnumerator Loading()
	{
		this.m_loading = true;
		AudioController.Play("Fol_Boss_PaintBrush_Anim_Starting");
		// The aim is flattened to the ground plane before it is normalized.
		this.m_shootDirection = this.m_unitTarget.Position - this.m_unit.Position;
		this.m_shootDirection.y = 0f;
		this.m_shootDirection.Normalize();
		// The target yaw is offset by the sum of the cannon's local yaw, the boss's world yaw and
		// OffsetAngle before the body is tweened. The 0.5 s wait outlasts the 0.4 s tween.
		float defaultAngle = base.transform.localRotation.eulerAngles.y + this.m_bossMonoBehavior.transform.rotation.eulerAngles.y + base.OffsetAngle;
		Vector3 eulerTarget = Quaternion.LookRotation(this.m_shootDirection).eulerAngles;
		eulerTarget.y -= defaultAngle;
		TweenRotation.Begin(this.m_bossMonoBehavior.Body.gameObject, 0.4f, Quaternion.Euler(eulerTarget));
		yield return new WaitForSeconds(0.5f);
		TweenRotation.Begin(this.BrushArm0, 0.25f, Quaternion.Euler(0f, -90f, 0f));
		bool isUpgradeC = base.CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC;
		// UpgradeC skips extending arms 1 and 2.
		if (!isUpgradeC)
		{
			Vector3 arm1Position = this.BrushArm1.transform.localPosition;
			TweenPosition.Begin(this.BrushArm1, 0.25f, new Vector3(arm1Position.x, arm1Position.y, 6f));
			yield return new WaitForSeconds(0.1f);
			Vector3 arm2Position = this.BrushArm2.transform.localPosition;
			TweenPosition.Begin(this.BrushArm2, 0.25f, new Vector3(arm2Position.x, arm2Position.y, 6f));
			yield return new WaitForSeconds(0.1f);
		}
		TweenRotation.Begin(this.BrushArm4, 0.25f, Quaternion.Euler(0f, 180f, 0f));
		yield return new WaitForSeconds(0.1f);
		// The leg height delta, or 0 without legs, is split between the two arms. Up to 1.55 goes
		// to arm 3 and up to 1.2 of the rest to arm 3 bis. A delta of 2.0 gives 1.55 and 0.45, and
		// a delta of 3.0 gives 1.55 and 1.2.
		float paintBrushHeightDelta = ((!(this.m_bossMonoBehavior.Legs == null)) ? this.m_bossMonoBehavior.Legs.PaintBrushHeightDelta : 0f);
		Vector3 arm3Position = this.BrushArm3.transform.localPosition;
		float arm3Shift = Mathf.Min(paintBrushHeightDelta, 1.55f);
		paintBrushHeightDelta -= arm3Shift;
		TweenPosition.Begin(this.BrushArm3, 0.25f, new Vector3(arm3Position.x - arm3Shift, arm3Position.y, arm3Position.z));
		Vector3 arm3BisPosition = this.BrushArm3Bis.transform.localPosition;
		float arm3BisShift = Mathf.Min(paintBrushHeightDelta, 1.2f);
		TweenPosition.Begin(this.BrushArm3Bis, 0.25f, new Vector3(arm3BisPosition.x - arm3BisShift, arm3BisPosition.y, arm3BisPosition.z));
		yield return new WaitForSeconds(0.25f);
		// The start angle is read after the body tween has had time to finish, so the full-turn
		// check measures from the aimed yaw.
		this.InitShootVariables();
		yield return new WaitForSeconds(this.DurationBeforeTurn);
		AudioController.Play("Fight_Boss_PaintBrush_Roll_Basic_Lp");
		this.m_state = AnimationState.Shooting;
		this.m_deadMarkTimer = this.m_deadMarkDuration;
		this.m_loading = false;
		// Removes the body's tween component before UpdateShootMove begins writing the body
		// rotation directly every frame.
		UnityEngine.Object.Destroy(this.m_bossMonoBehavior.Body.GetComponent<TweenRotation>());
	}

	private void InitShootVariables()
	{
		// The yaw comes from eulerAngles, so it starts in [0, 360); only its change from
		// m_startBodyRot matters.
		this.m_bodyRot = this.m_bossMonoBehavior.Body.transform.rotation.eulerAngles.y;
		this.m_currentGeyzerCount = 0;
		this.m_startBodyRot = this.m_bodyRot;
		this.AddTrailData();
	}

	public override void UpdateIdle()
	{
	}

	/// <summary>
	/// Must be called before UpdateInternal, which otherwise logs an error. It starts with the base
	/// brush active and the evolved brush hidden.
	/// </summary>
	public override void Initialize(Unit unit, BossGenericMonoBehavior bossMonoBehavior)
	{
		this.m_unit = unit;
		this.m_bossMonoBehavior = bossMonoBehavior;
		this.PoisonTimer = 0.5f;
		this.CurrentBrushChild = this.BrushChild;
		this.BrushChildEvolved.SetActive(false);
		this.m_initialized = true;
	}
}
