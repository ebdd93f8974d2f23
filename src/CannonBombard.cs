/*
 * Rocket launcher boss cannon driven by a small state machine that UpdateInternal advances every
 * call. Setting ShootTarget arms it: the launcher tilts up, then fires missiles at marker objects
 * spawned near the target. The default variant fires BulletCount missiles at random spots.
 * UpgradeB fires at a fixed set of positions and then at their centre. UpdateInternal returns true
 * once the state returns to None.
 */
using UnityEngine;
using System.Collections;

public class CannonBombard : BossCannonMonoBehavior
{
	public int DamageRadius = 1;
	public float BulletScale = 1f;
	public float TargetScale = 1f;

	public int BulletCount = 10;

	public int MinDistance = 10;
	public int MaxDistance = 80;

	public float TimeBetweenAimingAndShooting = 2f;
	public float TimeBitweenRocket = 0.5f;

	public Vector3 ShootingTurretOffset = new Vector3(0, 10, 0);

	public GameObject LeftWing;
	public GameObject RightWing;
	public GameObject Fin;
	public GameObject Launcher;
	public Transform MissileOut;
	public GameObject PrefabSmoke;
	public int ShootDamage = 300;
	public float TimeBeforeTargeting = 0.5f;

	private float m_nextMissileTime;
	private Unit m_unitTarget;
	private AnimationState m_animationState;
	private Unit m_unit;
	private BossGenericMonoBehavior m_bossMonoBehavior;
	private bool m_initialized;
	private int m_currentBulletIndex;

	public override string Name
	{
		get { return "Boss_initiale_5"; }
	}

	/// <summary>
	/// Re-arms the cannon. The state goes back to PrepareAiming, the missile count restarts, and
	/// the first missile may fire at once.
	/// </summary>
	public override Unit ShootTarget
	{
		set
		{
			m_unitTarget = value;
			m_animationState = AnimationState.PrepareAiming;
			m_currentBulletIndex = 0;
			m_nextMissileTime = Time.time;
		}
	}


	public override void UpdateIdle()
	{
	}

	public override void Initialize(Unit unit, BossGenericMonoBehavior bossMonoBehavior)
	{
		m_unit = unit;
		m_bossMonoBehavior = bossMonoBehavior;
		m_initialized = true;
	}

	public override bool UpdateInternal()
	{
		if (!m_initialized)
		{
			Debug.LogError("Bombard not initialized");
			return true;
		}
		if (m_animationState == AnimationState.PrepareAiming)
		{
			// AnimationAiming switches the state to Aiming straight away, so this coroutine starts
			// only once while UpdateInternal keeps being called.
			StartCoroutine(AnimationAiming());
		}
		else if (m_animationState == AnimationState.Shooting)
		{
			if (CannonType == BossMonoBehavior.BossPartCannonType.UpgradeB)
			{
				// The state changes before the coroutine starts so that later calls do not start
				// it again.
				m_animationState = AnimationState.ShootingB;
				StartCoroutine(ShootUpgradeB());
			}
			else
			{
				ShootingUpdate();
			}
		}
		else if (m_animationState == AnimationState.None)
		{
			return true;
		}
		return false;
	}

	IEnumerator AnimationAiming()
	{
		m_animationState = AnimationState.Aiming;
		AudioController.Play("Fol_Boss_Gen_RocketLauncher_Move_Up");
		TweenRotation tween = TweenRotation.Begin(Launcher, 0.25f, Quaternion.Euler(300, 0, 0));
		tween.delay = 0;
		yield return new WaitForSeconds(0.4f);
		AudioController.Play("Fol_Boss_Gen_Body_Turn_Stop");
		AudioController.Stop("Fol_Boss_Gen_Body_Turn");
		m_animationState = AnimationState.Shooting;
	}

	/// <summary>
	/// Picks random aim points from the unit disc, retrying until one lies on the half facing the
	/// target. It then scales the point into the MinDistance..MaxDistance ring around the boss. For
	/// example, a point of length 0.5 with Min 10 and Max 80 lands 10 + 0.5 * 70 = 45 units away.
	/// </summary>
	private GameObject CreateTarget()
	{
		Vector3 v;
		while (true)
		{
			v = Random.insideUnitCircle;
			v = new Vector3(v.x, 0f, v.y);

			Vector3 direction = this.m_unitTarget.Position - this.m_unit.Position;

			if (Vector3.Dot(v, direction) >= 0f)
			{
				break;
			}
		}

		Vector3 targetPosition = v.normalized * MinDistance + v * (MaxDistance - MinDistance) + m_unit.Position;

		// The integer range 0..99 gives a 20% chance to aim instead at the planned destination of
		// a random soldier in squad 0.
		if (Random.Range(0, 100) < 20f)
		{
			Squad squad = SoldiersManager.Instance.GetSquad(0);
			int index = Random.Range(0, squad.Count);
			targetPosition = SoldiersManager.Instance.GetSquad(0).Units[index].Destination;
		}

		return CreateTarget(targetPosition);
	}

	/// <summary>
	/// Spawns a ground marker 0.1 units above the point, which removes itself after the combined
	/// length of its first and third sprite animations.
	/// </summary>
	private GameObject CreateTarget(Vector3 targetPosition)
	{
		GameObject target = GameObjectExtension.Instantiate("TargetTank", targetPosition + new Vector3(0, 0.1f, 0), Quaternion.identity);

		target.AddComponent<DestroyDelay>();
		target.GetComponent<DestroyDelay>().TimeToLive_s = target.GetComponentInChildren<SpriteAnimable>().Animations[0].AnimDuration
			+ target.GetComponentInChildren<SpriteAnimable>().Animations[2].AnimDuration;

		target.GetComponentInChildren<SpriteAnimable>().DefaultAnimation = "TankShoot";
		target.GetComponentInChildren<SpriteAnimable>().enabled = true;

		return target;
	}


	private void ShootingUpdate()
	{
		if (m_nextMissileTime < Time.time)
		{
			GameObject target = CreateTarget();
			Vector3 shootingPosition = MissileOut.transform.position;
			// The integer overload returns 0, 1 or 2, so each missile leaves from up to 2 units
			// around the muzzle. The offset is turned into the launcher's frame.
			float angle = Random.Range(0, Mathf.PI * 2);
			float distance = Random.Range(0, 3);
			Vector3 offset = new Vector3(Mathf.Cos(angle) * distance, 0, Mathf.Sin(angle) * distance);
			offset = Launcher.transform.rotation * offset;
			AudioController.Play("Fight_Boss_Gen_RocketLauncher_Shoot_Rnd");
			Instantiate(PrefabSmoke, shootingPosition + offset, Quaternion.identity);
			GameObject missileGo = GameObjectExtension.Instantiate("Soldiers/Missile", shootingPosition + offset, Quaternion.identity) as GameObject;
			Missile missile = missileGo.GetComponent<Missile>();
			missile.TargetGameObject = target;
			missile.Damage = ShootDamage;
			missile.DamagingAreaRadius = DamageRadius;
			missile.TimeBeforeTargeting = TimeBeforeTargeting;
			missile.InitialDirection = Vector3.up;
			missile.BossMode = true;
			if (CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC)
			{
				missile.MineMode = true;
			}
			m_currentBulletIndex++;
			m_nextMissileTime = Time.time + TimeBitweenRocket;

		}
		// Once the volley is complete, the launcher lowers and the state returns to None.
		if (m_currentBulletIndex >= BulletCount)
		{
			AudioController.Play("Fol_Boss_Gen_RocketLauncher_Move_Down");
			TweenRotation tween = TweenRotation.Begin(Launcher, 0.25f, Quaternion.Euler(0, 0, 0));
			tween.delay = 0.4f;
			m_animationState = AnimationState.None;
		}
	}

	/// <summary>
	/// Fires one missile per position returned by CannonMineLauncher.GetRectanglePositions, spaced
	/// TimeBitweenRocket apart. It adds the positions up as it goes. After half a second, a final
	/// missile hits their average, then the launcher lowers and the cannon goes idle.
	/// </summary>
	IEnumerator ShootUpgradeB()
	{
		Vector3 positionMedium = Vector3.zero;
		int countPositions = 0;
		Vector3 shootingPosition = MissileOut.transform.position;
		foreach (Vector3 pos in CannonMineLauncher.GetRectanglePositions())
		{
			positionMedium += pos;
			countPositions++;
			GameObject target = CreateTarget(pos);
			float angle = Random.Range(0, Mathf.PI * 2);
			float distance = Random.Range(0, 3);
			Vector3 offset = new Vector3(Mathf.Cos(angle) * distance, 0, Mathf.Sin(angle) * distance);
			offset = Launcher.transform.rotation * offset;
			Instantiate(PrefabSmoke, shootingPosition + offset, Quaternion.identity);
			AudioController.Play("Fight_Boss_Gen_RocketLauncher_Shoot_Rnd");
			GameObject missileGo = GameObjectExtension.Instantiate("Soldiers/Missile", shootingPosition + offset, Quaternion.identity) as GameObject;
			Missile missile = missileGo.GetComponent<Missile>();
			missile.TargetGameObject = target;
			missile.Damage = ShootDamage;
			missile.DamagingAreaRadius = DamageRadius;
			missile.TimeBeforeTargeting = TimeBeforeTargeting;
			missile.InitialDirection = Vector3.up;
			m_currentBulletIndex++;
			m_nextMissileTime = Time.time + TimeBitweenRocket;
			yield return new WaitForSeconds(TimeBitweenRocket);
		}
		yield return new WaitForSeconds(0.5f);
		GameObject target2 = CreateTarget(positionMedium / (float)countPositions);
		float angle2 = Random.Range(0, Mathf.PI * 2);
		float distance2 = Random.Range(0, 3);
		Vector3 offset2 = new Vector3(Mathf.Cos(angle2) * distance2, 0, Mathf.Sin(angle2) * distance2);
		offset2 = Launcher.transform.rotation * offset2;
		Instantiate(PrefabSmoke, shootingPosition + offset2, Quaternion.identity);
		AudioController.Play("Fight_Boss_Gen_RocketLauncher_Shoot_Rnd");
		GameObject missileGo2 = GameObjectExtension.Instantiate("Soldiers/Missile", shootingPosition + offset2, Quaternion.identity) as GameObject;
		Missile missile2 = missileGo2.GetComponent<Missile>();
		missile2.TargetGameObject = target2;
		missile2.Damage = ShootDamage;
		missile2.DamagingAreaRadius = DamageRadius;
		missile2.TimeBeforeTargeting = TimeBeforeTargeting;
		missile2.InitialDirection = Vector3.up;
		yield return new WaitForSeconds(TimeBitweenRocket);
		TweenRotation tween = TweenRotation.Begin(Launcher, 0.25f, Quaternion.Euler(0, 0, 0));
		tween.delay = 0.4f;
		AudioController.Play("Fol_Boss_Gen_RocketLauncher_Move_Down");
		m_animationState = AnimationState.None;
	}

	public override void PlayUpgradeSound()
	{
		AudioController.Play("Fol_Boss_Gen_Transformation_RocketLauncher");
	}

	/// <summary>
	/// The wings spread first, then the fin slides back after 0.4 seconds.
	/// </summary>
	public override IEnumerator UpgradeCannon(bool isInGame)
	{
		if(!isInGame)
		{
			AudioController.Play("Gui_Boss_Menu_Upgrade_RocketLauncher_OUT");
		}
		TweenPosition.Begin(RightWing, 0.2f, new Vector3(2.88f, -1.63f, 3.21f));
		TweenPosition.Begin(LeftWing, 0.2f, new Vector3(-2.58f, -1.63f, 3.21f));

		yield return new WaitForSeconds(0.4f);

		TweenPosition.Begin(Fin, 0.2f, new Vector3(-0.03f, -0.84f, 5.3f));

		yield return new WaitForSeconds(0.2f);
	}

	/// <summary>
	/// Unlike the upgrade, the wings and fin all retract at the same time.
	/// </summary>
	public override IEnumerator UpgradeCannonReversed()
	{
		AudioController.Play("Gui_Boss_Menu_Upgrade_RocketLauncher_IN");
		TweenPosition.Begin(RightWing, 0.2f, new Vector3(-0.53f, -1.63f, 3.21f));
		TweenPosition.Begin(LeftWing, 0.2f, new Vector3(0.43f, -1.63f, 3.21f));
		TweenPosition.Begin(Fin, 0.2f, new Vector3(-0.03f, -0.84f, 4.49f));

		yield return new WaitForSeconds(0.2f);

	}

	public enum AnimationState
	{
		None,
		PrepareAiming,
		Aiming,
		Waiting,
		Shooting,
		ShootingB
	}

}
