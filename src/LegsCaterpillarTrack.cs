/*
 * Moves a tracked boss through a waypoint list by turning and then driving. UpdatePrepareMoving
 * turns the boss in place toward the travel direction; once it is within 5 degrees, it drops a
 * track mark, queues the prepare animation and starts the run sound. UpdateMoving waits for that
 * animation and for DontMoveTimer, then handles each waypoint by pivoting until the boss faces it
 * within 5 degrees and driving straight at it. The boss slows only near the last waypoint and
 * snaps onto each waypoint to advance the index. m_prepareStarted links the two methods so the
 * turn sound plays once per preparation phase.
 */
using UnityEngine;

public class LegsCaterpillarTrack : BossLegsMonoBehavior
{
	public GameObject Tracks;

	public float Speed = 20f;

	public float SpeedSlow = 5f;

	/// <summary>
	/// Multiplier on the spawned track mark's scale.
	/// </summary>
	public float ScaleTracks = 3f;

	/// <summary>
	/// Set when the boss first comes within 5 units of a waypoint and cleared only by
	/// UpdatePrepareMoving, so the end tilt plays once per move even with several waypoints.
	/// </summary>
	private bool m_isSlowing;

	/// <summary>
	/// True while preparation calls run; UpdateMoving clears it so the next preparation plays the
	/// turn sound again.
	/// </summary>
	private bool m_prepareStarted;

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
			return "Boss_name_1";
		}
	}

	public override void UpdatePrepareMoving(BossGeneric boss, Vector3 destination, Vector3 direction)
	{
		if (!this.m_prepareStarted)
		{
			AudioController.Play("Fol_Boss_Gen_TurnBeforeRun");
		}
		this.m_prepareStarted = true;
		this.m_isSlowing = false;
		// eulerAngles.y lies in 0..360, so a small negative yaw reads near 360 and still counts as
		// more than 5 off.
		if (Mathf.Abs(boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y) > 5f)
		{
			boss.BossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(boss.BossMonoBehavior.Body.transform.localRotation, Quaternion.identity, Time.deltaTime * this.RotationSpeed);
		}
		// The boss only rotates until it faces direction within 5 degrees; the launch branch runs
		// only once it is aligned.
		if (Mathf.Abs(direction.AngleSigned(boss.GameObject.transform.rotation * Vector3.forward, Vector3.up)) > 5f)
		{
			boss.GameObject.transform.rotation = Quaternion.RotateTowards(boss.GameObject.transform.rotation, Quaternion.LookRotation(direction), Time.deltaTime * this.RotationSpeed);
		}
		else
		{
			// The mark sits 0.1 above the boss, laid flat by the 90 degree X rotation and turned
			// 90 degrees off the boss's yaw.
			GameObject trackMark = GameObjectExtension.Instantiate("Feedbacks/Track", boss.Position + new Vector3(0f, 0.1f, 0f), Quaternion.Euler(90f, boss.GameObject.transform.rotation.eulerAngles.y - 90f, 0f));
			trackMark.transform.localScale = trackMark.transform.localScale * this.ScaleTracks;
			boss.Animations.Add(new BossPrepareMoveAnimation());
			boss.SetAnimation(BossGeneric.AnimationState.Moving);
			// The same short rock-back tilt as the ball legs: the curve peaks at 0.3 of the 0.3
			// second tween and returns to 0.
			Quaternion tiltRotation = Quaternion.Euler(-10f, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.z);
			float duration = 0.3f;
			TweenRotation tweenRotation = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, duration, tiltRotation);
			tweenRotation.animationCurve.RemoveKey(1);
			tweenRotation.animationCurve.AddKey(0.3f, 1f);
			tweenRotation.animationCurve.AddKey(1f, 0f);
			// Plays the turn stop sound when the tilt ends.
			base.Invoke("EndPrepareMove", duration);
			AudioController.Play("Fol_Boss_Caterpillar_Run_Lp");
		}
	}

	private void EndPrepareMove()
	{
		AudioController.Play("Fol_Boss_Gen_TurnBeforeRun_Stop");
	}

	public override bool UpdateMoving(BossGeneric boss, ref Vector3[] waypoints, ref int currentWaypoint)
	{
		this.m_prepareStarted = false;
		bool flag = false;
		if (boss.Target != null)
		{
			return false;
		}
		// While a waypoint remains, the body yaw keeps straightening even before the waits below
		// allow travel.
		if (waypoints != null && currentWaypoint < waypoints.Length)
		{
			Vector3 toWaypoint = waypoints[currentWaypoint] - boss.Position;
			toWaypoint.y = 0f;
			if (Mathf.Abs(boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y) > 5f)
			{
				boss.BossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(boss.BossMonoBehavior.Body.transform.localRotation, Quaternion.identity, Time.deltaTime * this.RotationSpeed);
			}
		}
		if (!flag || boss.Target == null)
		{
			// Driving waits one second after DontMoveTimer and for any BossPrepareMoveAnimation to
			// finish.
			if (waypoints != null && Time.time - boss.DontMoveTimer >= 1f && boss.GetAnimation<BossPrepareMoveAnimation>() == null)
			{
				if (currentWaypoint >= waypoints.Length)
				{
					waypoints = null;
					boss.SetAnimation(BossGeneric.AnimationState.None);
				}
				else
				{
					this.UpdateMovingAnimation();
					// Tracks scroll 1 per second in UpdateMovingAnimation plus 10 here, 11 per
					// second while driving; renderer.material gives this renderer its own copy of
					// the material, so objects sharing the original don't scroll.
					Vector2 textureOffset = this.Tracks.renderer.material.GetTextureOffset("_MainTex");
					this.Tracks.renderer.material.SetTextureOffset("_MainTex", textureOffset + new Vector2(0f, Time.deltaTime * 10f));
					Vector3 waypoint = waypoints[currentWaypoint];
					Vector3 toWaypoint = waypoint - boss.Position;
					toWaypoint.y = 0f;
					if (Mathf.Abs(boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y) > 5f)
					{
						boss.BossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(boss.BossMonoBehavior.Body.transform.localRotation, Quaternion.identity, Time.deltaTime * this.RotationSpeed);
					}
					// Pivots in place: the boss does not translate on frames where its heading is
					// more than 5 degrees off the waypoint.
					if (Mathf.Abs(toWaypoint.AngleSigned(boss.GameObject.transform.rotation * Vector3.forward, Vector3.up)) > 5f)
					{
						boss.GameObject.transform.rotation = Quaternion.RotateTowards(boss.GameObject.transform.rotation, Quaternion.LookRotation(toWaypoint), Time.deltaTime * this.RotationSpeed);
					}
					else
					{
						float distanceToWaypoint = toWaypoint.magnitude;
						if (distanceToWaypoint < 5f && !this.m_isSlowing)
						{
							boss.Animations.Add(new BossEndMoveAnimation());
							AudioController.Play("Fol_Boss_Gen_Run_Stop");
							Quaternion tiltRotation = Quaternion.Euler(10f, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y, boss.BossMonoBehavior.transform.localRotation.eulerAngles.z);
							TweenRotation tweenRotation = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, 0.3f, tiltRotation);
							tweenRotation.animationCurve.RemoveKey(1);
							tweenRotation.animationCurve.AddKey(0.3f, 1f);
							tweenRotation.animationCurve.AddKey(1f, 0f);
							this.m_isSlowing = true;
						}
						// On the last waypoint the speed is twice the remaining distance, clamped
						// to SpeedSlow..Speed; with the defaults, 20 units away gives 20, 4 gives
						// 8, and 1 gives the floor of 5. Earlier waypoints are always approached
						// at full Speed.
						float moveSpeed = Mathf.Max(this.SpeedSlow, Mathf.Min(this.Speed, distanceToWaypoint * 2f));
						if (currentWaypoint != waypoints.Length - 1)
						{
							moveSpeed = this.Speed;
						}
						float stepDistance = moveSpeed * Time.deltaTime;
						if (waypoint.GetDistanceWithoutYSq(boss.Position) > stepDistance * stepDistance)
						{
							// Scales toWaypoint to a length of stepDistance.
							float stepFraction = stepDistance / distanceToWaypoint;
							boss.Position = new Vector3(boss.Position.x + stepFraction * toWaypoint.x, 0f, boss.Position.z + stepFraction * toWaypoint.z);
						}
						else
						{
							// Snaps onto the waypoint at height 0 and advances; after the last one
							// the list is cleared through the ref parameter, the animation stops
							// and the static loop starts.
							boss.Position = new Vector3(waypoint.x, 0f, waypoint.z);
							currentWaypoint++;
							if (currentWaypoint >= waypoints.Length)
							{
								waypoints = null;
								boss.SetAnimation(BossGeneric.AnimationState.None);
								AudioController.Play("Fol_Boss_Caterpillar_Static_Lp");
							}
						}
					}
				}
			}
		}
		return true;
	}

	public override void PlayLoop()
	{
		AudioController.Play("Fol_Boss_Caterpillar_Static_Lp");
	}

	/// <summary>
	/// Slow track scroll, one texture unit per second.
	/// </summary>
	private void UpdateMovingAnimation()
	{
		Vector2 textureOffset = this.Tracks.renderer.material.GetTextureOffset("_MainTex");
		this.Tracks.renderer.material.SetTextureOffset("_MainTex", textureOffset + new Vector2(0f, Time.deltaTime * 1f));
	}
}
