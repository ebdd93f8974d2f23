/*
 * Drives a wheeled boss's legs as a three-state machine: it cruises and turns, rushes when the
 * target lines up ahead, then brakes. UpdateMoving dispatches on WheelState each frame. The state
 * helpers set the boss destination, rotation and the shared Speed and Timer fields, and
 * UpdateMovement then advances the boss along its facing. The run ends when the braking state sets
 * waypoints to null. Body tilt tweens, pipe particles, blinker objects and sounds mark each
 * transition.
 */
using System;
using System.Linq;
using UnityEngine;

public class LegsWheels : BossLegsMonoBehavior
{
	[Header("Visual")]
	public AnimationCurve RushCurve;
	public AnimationCurve BreakCurve;

	public GameObject Tracks;
	public GameObject[] ClignoRight;
	public GameObject[] ClignoLeft;	

	[Header("FX")]
	public GameObject PipeFX;
	public GameObject LeftPipe;
	public GameObject RightPipe;
	public ParticleSystem LeftPipeFX;
	public ParticleSystem RightPipeFX;

	[Header("GameDesign")]
	public float TurnLimitSpeed = 0.7f;
	public float SlowdownFactor = 0.1f;
	public float MoveSpeed = 6;
	public float RushSpeed = 6;
	public float RushDistance = 50;
	public float BreakTimer = 0.5f;
	public bool GarnelorMode_NoobProof = true;

	[NonSerialized,HideInInspector]		 
	public float Speed;
	[NonSerialized,HideInInspector]		 
	public WheelStats WheelState = WheelStats.Move;
	/// <summary>
	/// Shared countdown whose meaning depends on the state: a 3 s direction flip while moving, a
	/// 0.3 s wind-up while rushing, and BreakTimer while braking.
	/// </summary>
	[NonSerialized,HideInInspector]		 
	public float Timer;
	private float SpeedDirection = 1;
	private GameObject LeftFX;
	private GameObject RightFX;
	/// <summary>
	/// Random ±1 chosen when a rush starts; it picks the blinker side and the sideways bias of the
	/// braking target.
	/// </summary>
	private int m_rushDirection;
	private GameObject[] m_clignos = new GameObject[2];

	#region implemented abstract members of BossLegsMonoBehavior

	public override float DistanceMaxFromCenter
	{
		get
		{
			return 30.0f;
		}
	}

	public override string Name
	{
		get
		{
			return "Boss_name_2";
		}
	}
	
	public override void UpdatePrepareMoving(BossGeneric boss, Vector3 destination, Vector3 direction)
	{
		Timer = 3;
		boss.SetAnimation(BossGeneric.AnimationState.Moving);
		WheelState = WheelStats.Move;
		// Starts in reverse with a 3 s timer. The first flip in UpdateMoveState then makes it
		// drive forward.
		SpeedDirection = -1f;		
		float time = 0.4f;
		TweenRotation tweenRotation = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, time, Quaternion.identity);
		AudioController.Play("Fol_Boss_Wheels_Run_Lp");
	}

	public override void PlayLoop()
	{
			AudioController.Play("Fol_Boss_Wheels_Static_Lp");
	}
	
	public override bool UpdateMoving(BossGeneric boss, ref Vector3[] waypoints, ref int currentWaypoint)
	{
		// A false return reports that this component did nothing this frame, either because there
		// is no path or because the boss has a target.
		if (waypoints == null || waypoints.Length == 0)
		{
			return false;
		}
		
		if (boss.Target != null)
		{
			return false;
		}
		
		switch(WheelState)
		{
		case WheelStats.Move:
			UpdateMoveState(boss, ref waypoints);
			UpdateMovement(boss);
			break;
		case WheelStats.Rush:
			if(UpdateRushState(boss, ref waypoints))
			{
				// A false return from UpdateMovement means the rush destination was reached or
				// overshot, so braking begins.
				if (!UpdateMovement(boss))
				{		
					Vector3 forward = boss.GameObject.transform.forward;
					// Adds the forward vector rotated a quarter-turn about Y, times ±1, so the
					// braking target is 5 units away at 45° to that side.
					forward += new Vector3(forward.z, 0, -forward.x) * m_rushDirection;
					PlayTurnAnimation(boss, (int)Mathf.Sign(m_rushDirection));
				
					Vector3 breakDestination = boss.Position + forward*5;
					boss.ChangeDestination(ref breakDestination);
					WheelState = WheelStats.Break;
					AudioController.Play("Fol_Boss_Gen_Run_Stop");
					Timer = BreakTimer;								
				}					
			}
			break;
		case WheelStats.Break:
			// Speed is cut by SlowdownFactor every frame, not scaled by time. Example: from 6 at
			// 0.1 per frame it takes 60 frames to stop, so a 0.5 s BreakTimer usually ends braking
			// first.
			Timer -= Time.deltaTime;
			UpdateBreakState(boss, ref waypoints);
			UpdateMovement(boss);
			if(Speed <=0 || Timer < 0)
			{						
				boss.SetAnimation(BossGeneric.AnimationState.None);
				AudioController.Play("Fol_Boss_Wheels_Static_Lp");
				PlayBreakAnimation(boss);	
				// Clearing the referenced waypoints ends the run, and later calls return false.
				waypoints = null; //ending break here
			}
			break;
		}
	
		return true;
	}

	#endregion
	
	private bool UpdateMoveState(BossGeneric boss, ref Vector3[] waypoints)
	{
		if(SoldiersManager.Instance.GetSquad(0)==null || SoldiersManager.Instance.GetSquad(0).FirstUnit==null)
		{
			return false;
		}
		//Move along player
		Timer -= Time.deltaTime;
		// Reverses the drive direction every 3 seconds, so the boss rocks back and forth while
		// turning.
		if(Timer < 0)
		{
			Timer = 3;
			SpeedDirection*=-1;
		}
		
		Vector3 forward = boss.GameObject.transform.forward;
		Vector3 closestPlayerPosition = SoldiersManager.Instance.GetSquad(0).FirstUnit.Position;
		if (GarnelorMode_NoobProof)
		{
			// In this mode the boss aims at the last waypoint instead of chasing the player.
			closestPlayerPosition = waypoints[waypoints.Length-1];
		}
		else
		{
			boss.ChangeDestination(ref closestPlayerPosition);
		}
		
		
		Vector3 difference = boss.Destination - boss.Squad.CenterOfMass;
		float angle2d = GenericTool.AngleSigned(difference, forward, Vector3.up); 
		// Degrees per frame: deltaTime * 180 * TurnLimitSpeed. Example: 0.7 at 0.02 s gives 2.52°.
		// Larger angles turn by this step, and smaller ones are snapped.
		float turnSpeedDeg = Time.deltaTime * Mathf.PI * Mathf.Rad2Deg * TurnLimitSpeed;
		closestPlayerPosition = boss.Squad.CenterOfMass + forward*10;
		if (!GarnelorMode_NoobProof)
		{
			boss.Destination = closestPlayerPosition;
		}
		Speed = MoveSpeed * SpeedDirection;
		
		if (Mathf.Abs(angle2d) > turnSpeedDeg)
		{
			float angle = boss.GameObject.transform.localEulerAngles.y - Mathf.Sign(angle2d) * turnSpeedDeg;
			boss.GameObject.transform.localEulerAngles = new Vector3(boss.GameObject.transform.localEulerAngles.x, angle, boss.GameObject.transform.localEulerAngles.z);
		}
		else
		{
			float angle = boss.GameObject.transform.localEulerAngles.y - angle2d;
			boss.GameObject.transform.localEulerAngles = new Vector3(boss.GameObject.transform.localEulerAngles.x, angle, boss.GameObject.transform.localEulerAngles.z);
		}

		Vector3 positionPlayerAndDestination = SoldiersManager.Instance.GetSquad(0).FirstUnit.Position;
		if (GarnelorMode_NoobProof)
		{
			positionPlayerAndDestination = boss.Destination;	
		}
		
		// A rush fires when the aim point lies within 2 units of a 1000-unit ray along the boss's
		// facing.
		if (GetDistanceToLine(boss, positionPlayerAndDestination, boss.Position, boss.Position + forward*1000) < 2)
		{	
			m_rushDirection = (int)Mathf.Sign(UnityEngine.Random.value - 0.5f); 
			KillClignos();	
			
			for(int i = 0; i < ClignoLeft.Length; i++)
			{
				GameObject clignoLeft = GameObjectExtension.Instantiate("clignotant", Vector3.zero, Quaternion.identity);
				if(m_rushDirection < 0)
				{
					clignoLeft.transform.parent = ClignoLeft[i].transform;
				}
				else
				{
					clignoLeft.transform.parent = ClignoRight[i].transform;
				}
				
				clignoLeft.transform.localPosition = Vector3.zero;
				clignoLeft.transform.localScale = Vector3.one * 3;		
				m_clignos[i] = clignoLeft;
			}
			
			WheelState = WheelStats.Rush;
			
			Vector3 breakDestination = boss.Position + forward*RushDistance;
			boss.ChangeDestination(ref breakDestination);
			
			// 0.3 s wind-up before the rush animation and movement start.
			Timer = 0.3f;
			Speed = RushSpeed;
		}
		return true;
	}
	
	private bool UpdateBreakState(BossGeneric boss, ref Vector3[] waypoints)
	{
		if(SoldiersManager.Instance.GetSquad (0) == null || SoldiersManager.Instance.GetSquad(0).FirstUnit==null)
		{
			return false;
		}
		
		Vector3 forward = boss.GameObject.transform.forward;
		Vector3 difference = boss.Destination - boss.Squad.CenterOfMass;
		float angle2d = GenericTool.AngleSigned(difference, forward, Vector3.up); 
		// Braking turns twice as fast as normal movement.
		float turnSpeedDeg = Time.deltaTime * Mathf.PI * Mathf.Rad2Deg * TurnLimitSpeed * 2.0f;
		Speed -= SlowdownFactor;
		Speed = Mathf.Max(Speed, 0);
		if (Mathf.Abs(angle2d) > turnSpeedDeg)
		{
			float angle = boss.GameObject.transform.localEulerAngles.y - Mathf.Sign(angle2d) * turnSpeedDeg;
			boss.GameObject.transform.localEulerAngles = new Vector3(boss.GameObject.transform.localEulerAngles.x, angle, boss.GameObject.transform.localEulerAngles.z);
		}
		else
		{
			float angle = boss.GameObject.transform.localEulerAngles.y - angle2d;
			boss.GameObject.transform.localEulerAngles = new Vector3(boss.GameObject.transform.localEulerAngles.x, angle, boss.GameObject.transform.localEulerAngles.z);
		}
		
		return true;
	}
	
	bool UpdateRushState(BossGeneric boss, ref Vector3[] waypoints)
	{
		float oldTimer = Timer;
		Timer -= Time.deltaTime;
		
		// During the wind-up the rush reports false, so UpdateMoving skips movement.
		if(Timer > 0)
		{
			return false;
		}
		
		// True only on the frame the wind-up expires, so the rush effects start once.
		if(Timer <= 0 && oldTimer > 0)
		{
			PlayRushAnimation(boss);			
		}
		
		return true;
	}
	
	private void PlayRushAnimation(BossGeneric boss)
	{
		AudioController.Play("Fol_Boss_Wheels_Reactors_Lp");
		Vector3 forward = new Vector3(  boss.BossMonoBehavior.Body.transform.forward.z, 0, boss.BossMonoBehavior.Body.transform.forward.x);
		Quaternion rotation = Quaternion.Euler(-30 * new Vector3(1,0,0));
		TweenRotation tweenRotation = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, 1.0f, rotation);
		tweenRotation.animationCurve = RushCurve;
		LeftPipeFX.Play();
		RightPipeFX.Play();
	}
	
	private void PlayBreakAnimation(BossGeneric boss)
	{
		LeftPipeFX.Stop();
		RightPipeFX.Stop();

		Vector3 forward = new Vector3(  boss.BossMonoBehavior.Body.transform.forward.z, 0, boss.BossMonoBehavior.Body.transform.forward.x);
		Quaternion rotation = Quaternion.Euler(30 * new Vector3(1,0,0));
		TweenRotation tweenRotation = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, 1.0f, rotation);
		tweenRotation.animationCurve = RushCurve;
	}
	
	private void PlayTurnAnimation(BossGeneric boss, int direction)
	{
		Debug.Log(direction);
		Vector3 forward = new Vector3(  boss.BossMonoBehavior.Body.transform.forward.z, 0, boss.BossMonoBehavior.Body.transform.forward.x);
		// Rolls the body 15° about Z, signed by the rush direction.
		Quaternion rotation = Quaternion.Euler(direction * (15) * new Vector3(0,0,1));
		TweenRotation tweenRotation = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, 1.0f, rotation);
		tweenRotation.animationCurve = RushCurve;
	}
	
		

	public bool UpdateMovement(BossGeneric boss)
	{
		UpdateMovingAnimation();
		Vector3 position = boss.Position;	
		Vector3 forward = boss.GameObject.transform.forward;
		
		forward.y = 0;
		float distance = (boss.Destination - position).magnitude;
		// A negative Speed makes this step negative. The first branch then always runs, and the
		// boss backs up along its facing.
		float stepFuckYeah = boss.TeamInformation.SoldierSpeed * Time.deltaTime * Speed;
		
		if (distance > stepFuckYeah)
		{
			float step = stepFuckYeah;
			float stepCalculated = step;
			// The boss moves along its facing, not straight toward the destination, so turning is
			// handled only by the state helpers.
			position.x = position.x + stepCalculated * forward.x;
			position.y = 0;
			position.z = position.z + stepCalculated * forward.z;
			boss.Position = position;
			float afterDist = (boss.Destination - position).magnitude;
			// A false return means the step increased the distance, which happens when the boss
			// faces away from its destination.
			if (afterDist > distance)
			{
				return false;
			}
			return true;
		}
		// Within one step, the boss snaps to the destination, its blinkers are removed, and the
		// method returns false.
		KillClignos();
		position.x = boss.Destination.x;
		position.y = 0;
		position.z = boss.Destination.z;
		boss.Position = position;
		return false;
	}
	
	private void KillClignos()
	{		
		foreach(GameObject go in m_clignos)
		{
			if(go != null)
			{
				Destroy(go);
			}
		}
	}

	/// <summary>
	/// Returns the XZ distance from a point to the line through startPoint and endPoint. It returns
	/// float.MaxValue when the point lies behind the body's facing.
	/// </summary>
	public float GetDistanceToLine(BossGeneric boss, Vector3 pointPosition, Vector3 startPoint, Vector3 endPoint)
	{		
		Vector3 v = (endPoint - startPoint);
		Vector3 f = boss.BossMonoBehavior.Body.transform.forward;
		Vector3 u = pointPosition - startPoint;
		
		Vector2 vec2U = new Vector2(u.x, u.z);
		Vector2 vec2F = new Vector2(f.x, f.z);
		
		Debug.DrawRay(startPoint, f*10, Color.red, 3);
		
		vec2U.Normalize();
		vec2F.Normalize();
		
		float dotProduct = Vector2.Dot(vec2U, vec2F);
		if(dotProduct < 0)
		{
			return float.MaxValue;
		}
		else if( Mathf.Abs(v.x) < 0.01f)
		{
			// A near-vertical line along X can't use a slope, so the X offset is returned.
			return Mathf.Abs(pointPosition.x-endPoint.x);
		}
		
		float coef = v.z / v.x;
		float origine = endPoint.z - coef*endPoint.x;
		
		// Line distance |a·x − z + b| / √(a² + 1). Example: start (0,0,0), end (10,0,10) and point
		// (0,0,2) give a = 1, b = 0 and 2/√2 ≈ 1.41.
		float discriminant = Mathf.Abs(coef*pointPosition.x - pointPosition.z+origine);
		float norme = Mathf.Sqrt(coef * coef + 1);
		float minDistance = discriminant / norme;
		
		v.Normalize();
		
		float aheadDistance = (startPoint - endPoint).magnitude + 0.5f;
		float aheadCoef = (pointPosition - endPoint).magnitude;
		dotProduct = Vector2.Dot(pointPosition - endPoint, pointPosition - startPoint);
		
		// Uses the distance to endPoint instead when the point is farther from it than the segment
		// length plus 0.5 and the dot test is positive.
		if(aheadCoef > aheadDistance && dotProduct > 0)
		{
			minDistance = (pointPosition - endPoint).magnitude;
		}
		
		return minDistance;
	}

	private void UpdateMovingAnimation()
	{
		Vector2           offset = Tracks.renderer.material.GetTextureOffset("_MainTex"); 
		// Scrolls the track texture's V offset by one unit per second.
		Tracks.renderer.material.SetTextureOffset("_MainTex", offset + new Vector2(0,Time.deltaTime * 1));

	}
}
