using UnityEngine;

public class LegsCaterpillarTrack : BossLegsMonoBehavior
{
	public GameObject Tracks;

	public float Speed = 20f;

	public float SpeedSlow = 5f;

	public float ScaleTracks = 3f;

	private bool m_isSlowing;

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
		if (Mathf.Abs(boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y) > 5f)
		{
			boss.BossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(boss.BossMonoBehavior.Body.transform.localRotation, Quaternion.identity, Time.deltaTime * this.RotationSpeed);
		}
		if (Mathf.Abs(direction.AngleSigned(boss.GameObject.transform.rotation * Vector3.forward, Vector3.up)) > 5f)
		{
			boss.GameObject.transform.rotation = Quaternion.RotateTowards(boss.GameObject.transform.rotation, Quaternion.LookRotation(direction), Time.deltaTime * this.RotationSpeed);
		}
		else
		{
			GameObject gameObject = GameObjectExtension.Instantiate("Feedbacks/Track", boss.Position + new Vector3(0f, 0.1f, 0f), Quaternion.Euler(90f, boss.GameObject.transform.rotation.eulerAngles.y - 90f, 0f));
			gameObject.transform.localScale = gameObject.transform.localScale * this.ScaleTracks;
			boss.Animations.Add(new BossPrepareMoveAnimation());
			boss.SetAnimation(BossGeneric.AnimationState.Moving);
			Quaternion quaternion = Quaternion.Euler(-10f, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.z);
			float duration = 0.3f;
			TweenRotation tweenRotation = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, duration, quaternion);
			tweenRotation.animationCurve.RemoveKey(1);
			tweenRotation.animationCurve.AddKey(0.3f, 1f);
			tweenRotation.animationCurve.AddKey(1f, 0f);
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
		if (waypoints != null && currentWaypoint < waypoints.Length)
		{
			Vector3 vector = waypoints[currentWaypoint];
			Vector3 vector2 = vector - boss.Position;
			vector2.y = 0f;
			if (Mathf.Abs(boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y) > 5f)
			{
				boss.BossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(boss.BossMonoBehavior.Body.transform.localRotation, Quaternion.identity, Time.deltaTime * this.RotationSpeed);
			}
		}
		if (!flag || boss.Target == null)
		{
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
					Vector2 vector3 = this.Tracks.renderer.material.GetTextureOffset("_MainTex");
					this.Tracks.renderer.material.SetTextureOffset("_MainTex", vector3 + new Vector2(0f, Time.deltaTime * 10f));
					Vector3 vector4 = waypoints[currentWaypoint];
					Vector3 vector5 = vector4 - boss.Position;
					vector5.y = 0f;
					if (Mathf.Abs(boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y) > 5f)
					{
						boss.BossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(boss.BossMonoBehavior.Body.transform.localRotation, Quaternion.identity, Time.deltaTime * this.RotationSpeed);
					}
					if (Mathf.Abs(vector5.AngleSigned(boss.GameObject.transform.rotation * Vector3.forward, Vector3.up)) > 5f)
					{
						boss.GameObject.transform.rotation = Quaternion.RotateTowards(boss.GameObject.transform.rotation, Quaternion.LookRotation(vector5), Time.deltaTime * this.RotationSpeed);
					}
					else
					{
						float magnitude = vector5.magnitude;
						if (magnitude < 5f && !this.m_isSlowing)
						{
							boss.Animations.Add(new BossEndMoveAnimation());
							AudioController.Play("Fol_Boss_Gen_Run_Stop");
							Quaternion quaternion = Quaternion.Euler(10f, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y, boss.BossMonoBehavior.transform.localRotation.eulerAngles.z);
							TweenRotation tweenRotation = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, 0.3f, quaternion);
							tweenRotation.animationCurve.RemoveKey(1);
							tweenRotation.animationCurve.AddKey(0.3f, 1f);
							tweenRotation.animationCurve.AddKey(1f, 0f);
							this.m_isSlowing = true;
						}
						float num = Mathf.Max(this.SpeedSlow, Mathf.Min(this.Speed, magnitude * 2f));
						if (currentWaypoint != waypoints.Length - 1)
						{
							num = this.Speed;
						}
						float num2 = num * Time.deltaTime;
						if (vector4.GetDistanceWithoutYSq(boss.Position) > num2 * num2)
						{
							float d = num2 / magnitude;
							boss.Position = new Vector3(boss.Position.x + d * vector5.x, 0f, boss.Position.z + d * vector5.z);
						}
						else
						{
							boss.Position = new Vector3(vector4.x, 0f, vector4.z);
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

	private void UpdateMovingAnimation()
	{
		Vector2 vector = this.Tracks.renderer.material.GetTextureOffset("_MainTex");
		this.Tracks.renderer.material.SetTextureOffset("_MainTex", vector + new Vector2(0f, Time.deltaTime * 1f));
	}
}
