/*
 * Drives a rolling ball boss's travel. UpdatePrepareMoving resets the per-move state and picks a
 * random turn direction and turn rate. Each UpdateMoving call then lets one of three steering
 * routines, chosen by Type, rotate a unit heading kept in m_tempDirection. The boss moves along
 * that heading at a fixed speed rather than straight at its target, and an arrival only counts
 * once it comes within one step of m_destination; the circle modes force this by moving
 * m_destination onto the boss. Arrival snaps the boss onto the destination and advances the
 * waypoint index, and passing the last index clears the waypoints and stops the moving animation.
 */
using System;
using UnityEngine;

public class LegsBossBall : BossLegsMonoBehavior
{
	public enum MoveType
	{
		Default,
		LineCircle,
		Circle
	}

	/// <summary>
	/// Selects the steering routine UpdateMoving calls each frame; each mode turns the heading by
	/// its own rule.
	/// </summary>
	public LegsBossBall.MoveType Type;

	public GameObject Spikes;

	public float Speed = 20f;

	public float SpeedCircle = 20f;

	/// <summary>
	/// Radians per second removed from Circle mode's angular speed each second; with the defaults
	/// it falls from 4 to the floor of 1 in (4 - 1) / 0.6 = 5 seconds.
	/// </summary>
	public float CircleDecelerationRate = 0.6f;

	public float CircleMinimalAngularSpeed = 1f;

	public float CircleStartAngularSpeed = 4f;

	/// <summary>
	/// Bounds, in radians per second, for the random turn rate set at preparation in every mode but
	/// Circle, and again by Default after its first second.
	/// </summary>
	public float RandomAngularSpeedMin = 2f;

	public float RandomAngularSpeedMax = 5f;

	/// <summary>
	/// Scales only the spike spin; it drops from 1 to 0 over one second once slowing starts and
	/// never changes travel speed.
	/// </summary>
	private float m_slowFactor = 1f;

	/// <summary>
	/// Seconds since preparation; Default reads it to switch phases, while Circle only adds to it.
	/// </summary>
	private float m_timer;

	private float m_angle;

	private bool m_isSlowing;

	private Vector3 m_destination;

	/// <summary>
	/// Unit heading in the XZ plane, written by the steering routines and used both to move the
	/// boss and to turn it.
	/// </summary>
	private Vector3 m_tempDirection;

	private float m_destinationAngle;

	/// <summary>
	/// Heading angle in radians, with cos on X and sin on Z; it is not reset at preparation, so
	/// each move starts from the previous move's heading.
	/// </summary>
	private float m_currentAngle;

	/// <summary>
	/// Either +1 or -1, the side the heading turns toward.
	/// </summary>
	private float m_angleDirectionSign;

	private int m_moveState;

	private float m_angularSpeed;

	/// <summary>
	/// Boss position at preparation; the circle modes measure distances and bearings from it to
	/// decide when to stop.
	/// </summary>
	private Vector3 m_initialPosition;

	public override float DistanceMaxFromCenter
	{
		get
		{
			return 180f;
		}
	}

	public override string Name
	{
		get
		{
			return "Boss_name_5";
		}
	}

	public override void UpdatePrepareMoving(BossGeneric boss, Vector3 destination, Vector3 direction)
	{
		this.m_isSlowing = false;
		boss.RealRadius = 5f;
		boss.SetAnimation(BossGeneric.AnimationState.Moving);
		AudioController.Play("Fol_Boss_Ball_Run_Lp");
		// Leans the body back 10 degrees; with the curve's second key removed, the added keys peak
		// at 0.3 and return to 0 at 1, so the lean is a brief rock that settles back.
		Quaternion tiltRotation = Quaternion.Euler(-10f, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.z);
		TweenRotation tweenRotation = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, 0.3f, tiltRotation);
		tweenRotation.animationCurve.RemoveKey(1);
		tweenRotation.animationCurve.AddKey(0.3f, 1f);
		tweenRotation.animationCurve.AddKey(1f, 0f);
		this.m_destination = destination;
		this.m_slowFactor = 1f;
		this.m_timer = 0f;
		this.m_moveState = 0;
		// The int overload of Random.Range excludes 100, so 0..49 gives -1 and 50..99 gives +1, an
		// even split.
		this.m_angleDirectionSign = (float)((UnityEngine.Random.Range(0, 100) >= 50) ? 1 : -1);
		if (this.Type == LegsBossBall.MoveType.Circle)
		{
			this.m_angularSpeed = this.CircleStartAngularSpeed;
		}
		else
		{
			this.m_angularSpeed = UnityEngine.Random.Range(this.RandomAngularSpeedMin, this.RandomAngularSpeedMax);
		}
		this.m_initialPosition = boss.Position;
	}

	public override bool UpdateMoving(BossGeneric boss, ref Vector3[] waypoints, ref int currentWaypoint)
	{
		// Returns false without moving while waypoints are null, within one second of
		// DontMoveTimer, or while the boss has a target.
		if (waypoints == null || Time.time - boss.DontMoveTimer < 1f)
		{
			return false;
		}
		if (boss.Target != null)
		{
			return false;
		}
		// Distance is taken to m_destination, not to any waypoint entry; the waypoint array only
		// counts arrivals.
		Vector3 toDestination = this.m_destination - boss.Position;
		float distanceToDestination = toDestination.magnitude;
		if (this.Type != LegsBossBall.MoveType.Default)
		{
			if (this.Type == LegsBossBall.MoveType.LineCircle)
			{
				this.UpdateMoveLineCircle(boss, toDestination);
			}
			else if (this.Type == LegsBossBall.MoveType.Circle)
			{
				this.UpdateMoveCircle(boss, toDestination);
			}
		}
		else
		{
			this.UpdateMoveDefault(toDestination);
		}
		boss.BossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(boss.BossMonoBehavior.Body.transform.localRotation, Quaternion.identity, Time.deltaTime * this.RotationSpeed);
		// Facing and travel also wait while a BossPrepareMoveAnimation is present.
		if (waypoints != null && Time.time - boss.DontMoveTimer >= 1f && boss.GetAnimation<BossPrepareMoveAnimation>() == null)
		{
			boss.BossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(boss.BossMonoBehavior.Body.transform.localRotation, Quaternion.identity, Time.deltaTime * this.RotationSpeed);
			boss.GameObject.transform.rotation = Quaternion.RotateTowards(boss.GameObject.transform.rotation, Quaternion.LookRotation(this.m_tempDirection), Time.deltaTime * this.RotationSpeed);
			// The slowdown starts once per move: within 5 units the end animation is queued, the
			// body rocks forward, and m_isSlowing blocks a repeat until the next preparation.
			if (distanceToDestination < 5f && !this.m_isSlowing)
			{
				boss.Animations.Add(new BossEndMoveAnimation());
				Quaternion tiltRotation = Quaternion.Euler(10f, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y, boss.BossMonoBehavior.transform.localRotation.eulerAngles.z);
				TweenRotation tweenRotation = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, 0.3f, tiltRotation);
				tweenRotation.animationCurve.RemoveKey(1);
				tweenRotation.animationCurve.AddKey(0.3f, 1f);
				tweenRotation.animationCurve.AddKey(1f, 0f);
				this.m_isSlowing = true;
			}
			if (this.m_isSlowing)
			{
				this.m_slowFactor -= Time.deltaTime * 1f;
				if (this.m_slowFactor < 0f)
				{
					this.m_slowFactor = 0f;
				}
			}
			this.UpdateMovingAnimation(boss);
			float moveSpeed = this.Speed;
			if (this.Type == LegsBossBall.MoveType.Circle)
			{
				moveSpeed = this.SpeedCircle;
			}
			float stepDistance = moveSpeed * Time.deltaTime;
			// Squared distances avoid a square root; at 20 units per second and 60 fps the step is
			// 1/3, so arrival triggers within about 0.33 units.
			if (this.m_destination.GetDistanceWithoutYSq(boss.Position) > stepDistance * stepDistance)
			{
				// Steps along the heading, not toward the destination, and pins the height to 0.
				boss.Position = new Vector3(boss.Position.x + stepDistance * this.m_tempDirection.x, 0f, boss.Position.z + stepDistance * this.m_tempDirection.z);
			}
			else
			{
				// Snaps onto the destination; after the last index the array is cleared through
				// the ref parameter so the caller sees the move as finished.
				boss.Position = new Vector3(this.m_destination.x, 0f, this.m_destination.z);
				currentWaypoint++;
				if (currentWaypoint >= waypoints.Length)
				{
					waypoints = null;
					boss.SetAnimation(BossGeneric.AnimationState.None);
					AudioController.Play("Fol_Boss_Ball_Run_Stop");
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Spirals outward: the turn rate falls to its floor while travel speed stays fixed, so the
	/// turn radius, speed / angular speed, grows from 20 / 4 = 5 units to 20 / 1 = 20 with the
	/// defaults.
	/// </summary>
	private void UpdateMoveCircle(BossGeneric boss, Vector3 directionToEnd)
	{
		this.m_currentAngle += Time.deltaTime * this.m_angularSpeed * this.m_angleDirectionSign;
		this.m_tempDirection = new Vector3(Mathf.Cos(this.m_currentAngle), 0f, Mathf.Sin(this.m_currentAngle));
		directionToEnd.Normalize();
		this.m_angularSpeed -= Time.deltaTime * this.CircleDecelerationRate;
		if (this.m_angularSpeed < this.CircleMinimalAngularSpeed)
		{
			this.m_angularSpeed = this.CircleMinimalAngularSpeed;
		}
		Vector3 bossToInitial = this.m_initialPosition - boss.Position;
		Vector3 destinationToInitial = this.m_initialPosition - this.m_destination;
		// The stop check opens once the boss is farther from its start than the destination is, or
		// once the turn rate has reached its floor.
		if (bossToInitial.magnitude > destinationToInitial.magnitude || Math.Abs(this.m_angularSpeed - this.CircleMinimalAngularSpeed) < 0.001f)
		{
			this.m_timer += Time.deltaTime;
			bossToInitial.Normalize();
			destinationToInitial.Normalize();
			// Both vectors point back at the start, so this compares the boss's bearing from the
			// start with the destination's; above 0.9, about 26 degrees apart, the destination
			// moves onto the boss and the next step counts as arrival.
			float alignment = Vector2.Dot(new Vector2(bossToInitial.x, bossToInitial.z), new Vector2(destinationToInitial.x, destinationToInitial.z));
			if (alignment > 0.9f)
			{
				this.m_destination = boss.Position;
			}
		}
		// Shows the boss-to-destination line in the editor for 4 seconds.
		Debug.DrawLine(boss.Position, this.m_destination, Color.blue, 4f);
	}

	/// <summary>
	/// Turns quickly while heading away from the destination and slowly while heading toward it, so
	/// the path curls around and then runs at the target.
	/// </summary>
	private void UpdateMoveLineCircle(BossGeneric boss, Vector3 directionToEnd)
	{
		this.m_currentAngle += Time.deltaTime * this.m_angularSpeed * this.m_angleDirectionSign;
		this.m_tempDirection = new Vector3(Mathf.Cos(this.m_currentAngle), 0f, Mathf.Sin(this.m_currentAngle));
		directionToEnd.Normalize();
		float alignment = Vector2.Dot(new Vector2(this.m_tempDirection.x, this.m_tempDirection.z), new Vector2(directionToEnd.x, directionToEnd.z));
		// Alignment 1 (facing the destination) gives 1.2 rad/s, 0 gives 3.2, and -1 (facing away)
		// gives 5.2.
		this.m_angularSpeed = (-alignment / 2f + 0.5f) * 4f + 1.2f;
		Vector3 bossToInitial = this.m_initialPosition - boss.Position;
		Vector3 destinationToInitial = this.m_initialPosition - this.m_destination;
		// Ends the move once the boss is farther from its start than the destination, by moving
		// the destination onto the boss.
		if (bossToInitial.magnitude > destinationToInitial.magnitude)
		{
			this.m_destination = boss.Position;
		}
	}

	/// <summary>
	/// Curves one way for a second, then reverses at a new random rate, and after two seconds turns
	/// at 3 rad/s until the heading lines up with the destination.
	/// </summary>
	private void UpdateMoveDefault(Vector3 directionToEnd)
	{
		this.m_currentAngle += Time.deltaTime * this.m_angularSpeed * this.m_angleDirectionSign;
		this.m_tempDirection = new Vector3(Mathf.Cos(this.m_currentAngle), 0f, Mathf.Sin(this.m_currentAngle));
		this.m_timer += Time.deltaTime;
		// m_moveState makes each phase switch happen only once per move.
		if (this.m_moveState == 0 && this.m_timer > 1f)
		{
			this.m_angleDirectionSign = -this.m_angleDirectionSign;
			this.m_moveState = 1;
			this.m_angularSpeed = UnityEngine.Random.Range(this.RandomAngularSpeedMin, this.RandomAngularSpeedMax);
		}
		if (this.m_moveState == 1 && this.m_timer > 2f)
		{
			this.m_angularSpeed = 3f;
			// Atan2(z, x) follows the same angle convention as the heading, so the two angles can
			// be compared directly.
			float angleToEnd = Mathf.Atan2(directionToEnd.z, directionToEnd.x);
			// Within 0.15 radians the heading locks on; each later frame adds only 3 * deltaTime
			// (0.05 at 60 fps), which stays inside the tolerance, so the lock holds and the boss
			// runs straight.
			if (Mathf.Abs(GenericTool.GetDistanceAngle(angleToEnd, this.m_currentAngle)) < 0.15f)
			{
				this.m_currentAngle = angleToEnd;
				this.m_tempDirection = new Vector3(Mathf.Cos(angleToEnd), 0f, Mathf.Sin(angleToEnd));
			}
		}
	}

	/// <summary>
	/// Spins the spikes at 360 degrees per second scaled by m_slowFactor, with a small Z wobble at
	/// a tenth of that angle.
	/// </summary>
	private void UpdateMovingAnimation(BossGeneric boss)
	{
		this.m_angle += Time.deltaTime * 360f * this.m_slowFactor;
		this.Spikes.transform.localRotation = Quaternion.Euler(this.m_angle, 0f, this.m_angle * 0.1f);
	}
}
