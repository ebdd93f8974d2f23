/*
 * Moves a boss by jumping straight to its destination, in phases tracked by m_state. When the
 * state is None, UpdatePrepareMoving starts a jump: it may swap a close destination for a random
 * one, crouches the legs and sets the flight speed and time, then launches into Jumping after 0.8
 * seconds. UpdateMoving flies the boss horizontally toward m_destination on a sine arc 20 units
 * high and fades the shadow mid-air. It switches to EndingJump 0.2 seconds before the expected
 * landing to squash the body, and on arrival restores pose and scale, shakes the camera and clears
 * the waypoints. Waypoint entries are never read, so the jump covers the whole move in one hop.
 */
using System;
using UnityEngine;

public class LegsJumpers : BossLegsMonoBehavior
{
	/// <summary>
	/// None means a new jump may start; the other values mark the crouch, the flight and the
	/// landing.
	/// </summary>
	private enum TeleportState
	{
		None,
		PrepareJump,
		Jumping,
		EndingJump
	}

	public GameObject LegsFront;

	public GameObject LegsBack;

	public float TimerToDisappear = 0.8f;

	public float TimerToAppear = 0.5f;

	/// <summary>
	/// Boss from the latest UpdateMoving call, kept for SetPhase2.
	/// </summary>
	private BossGeneric m_boss;

	/// <summary>
	/// Seconds spent in the crouch; launch happens after 0.8.
	/// </summary>
	private float m_timerTeleporting;

	private Vector3 m_destination;

	private LegsJumpers.TeleportState m_state;

	/// <summary>
	/// Seconds in flight; it drives the height, the shadow and the landing trigger, and it is reset
	/// only at launch.
	/// </summary>
	private float m_timerJumping;

	private float m_baseY;

	/// <summary>
	/// Boss rotation saved before the crouch roll and restored on landing.
	/// </summary>
	private Quaternion m_rotation;

	private Vector3 m_initialScale;

	/// <summary>
	/// Legs' local rest position, captured at the first jump only so it never records the lowered
	/// crouch pose.
	/// </summary>
	private Vector3? m_initialPosition;

	private TweenScale m_scale;

	private Vector3 m_lastDestination;

	/// <summary>
	/// Expected flight time, equal to the horizontal distance divided by m_currentSpeed, so the arc
	/// comes back to height 0 as the boss reaches the destination.
	/// </summary>
	private float m_timeToJump;

	private Material m_shadowMaterial;

	public float Speed = 80f;

	private float m_currentSpeed;

	public override string Name
	{
		get
		{
			return "Boss_name_3";
		}
	}

	public override void UpdatePrepareMoving(BossGeneric boss, Vector3 destination, Vector3 direction)
	{
		if (this.m_state == LegsJumpers.TeleportState.None)
		{
			AudioController.Play("Fol_Boss_Jumper_Jump");
			// A destination closer than 20 units (full 3D distance) is replaced with a random
			// point 15 to 24 units away, since the int overload of Random.Range excludes 25.
			if (Vector3.Distance(boss.Position, destination) < 20f)
			{
				float randomAngle = UnityEngine.Random.Range(0f, 6.28318548f);
				float randomDistance = (float)UnityEngine.Random.Range(15, 25);
				destination = boss.Position + new Vector3(Mathf.Cos(randomAngle) * randomDistance, 0f, Mathf.Sin(randomAngle) * randomDistance);
			}
			this.m_destination = destination;
			this.m_lastDestination = this.m_destination;
			// sharedMaterial is the asset itself, so alpha changes made to it reach every renderer
			// that uses it.
			this.m_shadowMaterial = boss.BossMonoBehavior.Body.Shadow.renderer.sharedMaterial;
			this.m_shadowMaterial.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
			this.m_timerTeleporting = 0f;
			this.m_rotation = boss.GameObject.transform.rotation;
			this.m_initialScale = boss.GameObject.transform.localScale;
			float duration = 0.6f;
			TweenRotation legsFrontTween = TweenRotation.Begin(this.LegsFront, duration, Quaternion.Euler(50f, 0f, 0f));
			TweenRotation legsBackTween = TweenRotation.Begin(this.LegsBack, duration, Quaternion.Euler(-45f, 0f, 0f));
			legsFrontTween.animationCurve = this.GetEaseCurve();
			legsBackTween.animationCurve = this.GetEaseCurve();
			TweenRotation.Begin(boss.GameObject, 0.3f, Quaternion.Euler(boss.GameObject.transform.eulerAngles.x, boss.GameObject.transform.eulerAngles.y, boss.GameObject.transform.eulerAngles.z - 5f));
			if (!this.m_initialPosition.HasValue)
			{
				this.m_initialPosition = new Vector3?(boss.BossMonoBehavior.Legs.transform.localPosition);
			}
			// Lowers the legs by 1.7 units over 0.6 seconds as the crouch.
			TweenPosition tweenPosition = TweenPosition.Begin(boss.BossMonoBehavior.Legs.gameObject, duration, new Vector3(boss.BossMonoBehavior.Legs.transform.localPosition.x, boss.BossMonoBehavior.Legs.transform.localPosition.y - 1.7f, boss.BossMonoBehavior.Legs.gameObject.transform.localPosition.z));
			tweenPosition.animationCurve = this.GetEaseCurve();
			this.m_state = LegsJumpers.TeleportState.PrepareJump;
			Vector3 toDestination = this.m_destination - boss.Position;
			toDestination.y = 0f;
			float jumpDistance = toDestination.magnitude;
			this.m_currentSpeed = this.Speed;
			// Short hops fly slower so they last longer: at Speed 80, 15 units would take 0.19 s,
			// so the speed drops to about 26.7 and the time becomes 0.5625 s; 30 units would take
			// 0.375 s, so the speed halves to 40 and the time becomes 0.75 s.
			this.m_timeToJump = jumpDistance / this.m_currentSpeed;
			if (this.m_timeToJump < 0.25f)
			{
				this.m_currentSpeed = this.Speed / 3f;
				this.m_timeToJump = jumpDistance / this.m_currentSpeed;
			}
			else if (this.m_timeToJump < 0.5f)
			{
				this.m_currentSpeed = this.Speed / 2f;
				this.m_timeToJump = jumpDistance / this.m_currentSpeed;
			}
			if (this.m_timeToJump < 0.1f)
			{
				this.m_timeToJump = 0.1f;
				this.m_currentSpeed = this.m_timeToJump * jumpDistance;
			}
		}
		this.m_timerTeleporting += Time.deltaTime;
		// After 0.8 seconds of crouch the boss launches: it becomes unfocusable, the legs return
		// to rest, the roll straightens, the legs kick out and both timers restart.
		if (this.m_state == LegsJumpers.TeleportState.PrepareJump && this.m_timerTeleporting > 0.8f)
		{
			float duration2 = 0.15f;
			boss.Focusable = false;
			boss.BossMonoBehavior.Legs.transform.localPosition = this.m_initialPosition.Value;
			TweenRotation.Begin(boss.GameObject, 0.3f, Quaternion.Euler(boss.GameObject.transform.eulerAngles.x, boss.GameObject.transform.eulerAngles.y, 0f));
			TweenRotation.Begin(this.LegsFront, duration2, Quaternion.Euler(-60f, 0f, 0f));
			TweenRotation.Begin(this.LegsBack, duration2, Quaternion.Euler(70f, 0f, 0f));
			this.m_state = LegsJumpers.TeleportState.Jumping;
			boss.SetAnimation(BossGeneric.AnimationState.Moving);
			this.m_timerTeleporting = 0f;
			this.m_timerJumping = 0f;
		}
	}

	public override bool UpdateMoving(BossGeneric boss, ref Vector3[] waypoints, ref int currentWaypoint)
	{
		if (waypoints == null)
		{
			return false;
		}
		this.m_boss = boss;
		if (waypoints != null && waypoints.Length > 0)
		{
			// Alpha is 1 - sin(pi * t / T), floored at 0.2: full at takeoff and landing, 0.2
			// around mid-flight.
			float shadowAlpha = Mathf.Max(0.2f, 1f - Mathf.Sin(this.m_timerJumping / this.m_timeToJump * 3.14159274f));
			this.m_shadowMaterial.SetColor("_Color", new Color(1f, 1f, 1f, shadowAlpha));
			// 0.2 seconds before the expected landing the body tilts and squashes, X and Z to
			// 5.5/6 of their size and Y to 1.2 times, and the legs tuck back to the crouch angles.
			if (this.m_state == LegsJumpers.TeleportState.Jumping && this.m_timerJumping >= this.m_timeToJump - 0.2f)
			{
				this.m_state = LegsJumpers.TeleportState.EndingJump;
				Vector3 eulerAngles = this.m_rotation.eulerAngles;
				TweenRotation.Begin(boss.GameObject, 0.1f, Quaternion.Euler(eulerAngles.x - 5f, eulerAngles.y, eulerAngles.z - 5f));
				this.m_scale = TweenScale.Begin(boss.GameObject, 0.1f, new Vector3(boss.GameObject.transform.localScale.x * 5.5f / 6f, boss.GameObject.transform.localScale.y * 6f / 5f, boss.GameObject.transform.localScale.z * 5.5f / 6f));
				TweenRotation legsFrontTween = TweenRotation.Begin(this.LegsFront, 0.2f, Quaternion.Euler(50f, 0f, 0f));
				TweenRotation legsBackTween = TweenRotation.Begin(this.LegsBack, 0.2f, Quaternion.Euler(-45f, 0f, 0f));
				legsFrontTween.animationCurve = this.GetEaseCurve();
				legsBackTween.animationCurve = this.GetEaseCurve();
			}
			Vector3 destination = this.m_destination;
			Vector3 toDestination = destination - boss.Position;
			toDestination.y = 0f;
			float remainingDistance = toDestination.magnitude;
			toDestination.Normalize();
			// Moves horizontally until one more step would reach or pass the destination.
			if (this.m_currentSpeed * Time.deltaTime < remainingDistance)
			{
				boss.Position += this.m_currentSpeed * toDestination * Time.deltaTime;
			}
			else
			{
				// Landing snaps to the destination at height 0, sets the state back to None and
				// clears the waypoints, so the next preparation can start a new jump.
				boss.Position = new Vector3(destination.x, 0f, destination.z);
				this.m_state = LegsJumpers.TeleportState.None;
				waypoints = null;
				boss.Focusable = true;
				this.ShowSmoke(boss.GameObject.transform);
				TweenRotation.Begin(boss.GameObject, 0.1f, this.m_rotation);
				// The camera shake runs as its own behavior tree, registered with AIManager with a
				// 0.016 tick.
				BehaviorTree behaviorTree = new BehaviorTree(null, 0.016f);
				behaviorTree.AddChild(new CameraShake(0.3f, 2f));
				AIManager.Instance.AddBehaviorTree(behaviorTree);
				// The squash tween is stopped before the scale is restored so it cannot write over
				// the saved scale.
				if (this.m_scale != null)
				{
					this.m_scale.enabled = false;
				}
				boss.GameObject.transform.localScale = this.m_initialScale;
				TweenRotation legsFrontTween = TweenRotation.Begin(this.LegsFront, 0.2f, Quaternion.Euler(0f, 0f, 0f));
				TweenRotation legsBackTween = TweenRotation.Begin(this.LegsBack, 0.2f, Quaternion.Euler(0f, 0f, 0f));
				legsFrontTween.animationCurve = this.GetEaseCurve();
				legsBackTween.animationCurve = this.GetEaseCurve();
				boss.BossMonoBehavior.Legs.transform.localPosition = this.m_initialPosition.Value;
				boss.SetAnimation(BossGeneric.AnimationState.None);
				AudioController.Play("Fol_Boss_Jumper_Land");
				return true;
			}
			// Height is taken from the timer before it advances this frame and peaks at 20 halfway
			// through, for example 0.28 s into a 0.5625 s jump.
			float jumpHeight = Mathf.Abs(Mathf.Sin(this.m_timerJumping * 3.14159274f / this.m_timeToJump) * 20f);
			this.m_timerJumping += Time.deltaTime;
			boss.Position = new Vector3(boss.Position.x, jumpHeight, boss.Position.z);
			// Spins Visual at 360 degrees per second around its local Y while in flight.
			this.Visual.transform.localEulerAngles = new Vector3(this.Visual.transform.localEulerAngles.x, this.Visual.transform.localEulerAngles.y + Time.deltaTime * 360f, this.Visual.transform.localEulerAngles.z);
		}
		return true;
	}

	/// <summary>
	/// Requires an earlier UpdateMoving call and a started jump; otherwise m_boss is null and
	/// m_initialPosition has no value.
	/// </summary>
	public override void SetPhase2()
	{
		this.m_boss.BossMonoBehavior.Legs.transform.localPosition = this.m_initialPosition.Value;
	}

	/// <summary>
	/// Spawns a dust burst as a child of the boss at its origin, and it grows back to 6 times scale
	/// from zero.
	/// </summary>
	private void ShowSmoke(Transform parent)
	{
		GameObject smoke = GameObjectExtension.Instantiate("Feedbacks/TurretHitGround", Vector3.zero, Quaternion.identity);
		smoke.transform.parent = parent;
		smoke.transform.localPosition = Vector3.zero;
		smoke.transform.localScale = Vector3.one * 6f;
		TweenScale.Begin(smoke, 0f, Vector3.zero);
		TweenScale tweenScale = TweenScale.Begin(smoke, 2f, Vector3.one * 6f);
		// The curve's first two keys are removed and replaced: the burst reaches 30% of its size
		// in the first 10% of the 2 seconds, then grows slowly to full.
		tweenScale.animationCurve.RemoveKey(0);
		tweenScale.animationCurve.RemoveKey(0);
		tweenScale.animationCurve.AddKey(0f, 0f);
		tweenScale.animationCurve.AddKey(0.1f, 0.3f);
		tweenScale.animationCurve.AddKey(1f, 1f);
	}

	/// <summary>
	/// Builds a new curve on each call, so tweens never share one; it overshoots to 1.2 at 0.6,
	/// dips to 0.9, rises to 1.05 and settles at 1, giving the legs a springy finish.
	/// </summary>
	private AnimationCurve GetEaseCurve()
	{
		AnimationCurve animationCurve = new AnimationCurve();
		animationCurve.AddKey(0f, 0f);
		animationCurve.AddKey(0.4f, 0.6f);
		animationCurve.AddKey(0.6f, 1.2f);
		animationCurve.AddKey(0.75f, 0.9f);
		animationCurve.AddKey(0.95f, 1.05f);
		animationCurve.AddKey(1f, 1f);
		return animationCurve;
	}
}
