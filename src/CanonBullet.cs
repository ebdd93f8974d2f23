/*
 * Moves a projectile each physics step by Velocity while spinning its Visual. It explodes when a
 * unit from GetSquads(0) comes within 3 units, when a psycho mercenary's shield catches it, or
 * when the timer started by Initialize runs out. Explode plays a sound if the blast is near the
 * screen, stops countdown sounds, optionally applies area damage and spawns a TankExplosion effect
 * on the ground. m_destroyed keeps a second path from exploding the bullet again once it has been
 * destroyed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CanonBullet : Projectile 
{
	public GameObject WarningObject;
	public GameObject Visual;
	public Vector3 Target;
	public Vector3 Velocity;
	/// <summary>
	/// Squared radius on the XZ plane used by DoDamage; 49 means 7 units.
	/// </summary>
	public float AreaDamageSqr = 49;
	public int Damage = 1;
	public float LifeTime = 1f;
	public bool burstOnContact = true;
	public Vector3 ExplosionOffset = new Vector3(0, 0, 0);
	/// <summary>
	/// Added to the ground-level spawn point of the explosion effect in Explode.
	/// </summary>
	Vector3 CenteringOffset = new Vector3(-0.34f, -0.21f, -0.9f);
	public bool ShakeCam = true;
	public bool PlaySound = true;
	public string SoundToPlay = "Fight_Veh_Gen_Target_Rnd";

	float m_angle = 0f;
	bool  m_destroyed = false;

	Vector3 m_startPosition;
	Vector3 m_targetPosition;

	void Awake()
	{	
	}

	/// <summary>
	/// Call after placing the bullet. The destruction delay uses LifeTime at this moment, even
	/// though FixedUpdate keeps decrementing LifeTime afterwards.
	/// </summary>
	public void Initialize()
	{	
		m_startPosition = transform.position;
		StartCoroutine(Destruction());
	}
	
	IEnumerator Destruction()
	{
		yield return new WaitForSeconds(LifeTime);
		if (!m_destroyed)
		{
			Explode();
			Destroy(gameObject);
			m_destroyed = true;	
		}		
	}
	
	void OnDespawned(object sender, EventArgs e)
	{
		DoDamage();
	}
	
	void Explode(bool doDamages = true)
	{
		if (PlaySound && Camera.main != null)
		{
			Vector3 vp = Camera.main.WorldToViewportPoint(transform.position);
			// Viewport coordinates from 0 to 1 are on screen; the 0.1 margin also lets the sound
			// play for blasts just outside the view, for example at x = 1.05.
			if (vp.x >= 0-0.1f && vp.x < 1f+0.1f && vp.y < 1f+0.1f && vp.y > 0-0.1f)
			{
				if (BossGeneric.IsBossFighting)
					AudioController.Play("Fight_Boss_Gen_Target_Rnd");
				else
					AudioController.Play(SoundToPlay);
			}
		}

		AudioController.Stop("Fight_Veh_Mine_Countdown");
		AudioController.Stop("Fight_Veh_Geyser_Countdown");
		if (doDamages)
			DoDamage();
		// Snaps to m_targetPosition, which is taken from the warning marker, when within 1 unit,
		// so the effect lands on the marker.
		if (Vector3.Distance(transform.position, m_targetPosition) < 1)
		{
			transform.position = m_targetPosition;
		}
		// Y is forced to 0 so the effect sits on the ground plane whatever the bullet's height.
		TankExplosion tankExplo = GameObjectExtension.Instantiate("Feedbacks/TankExplosion", new Vector3(transform.position.x, 0, transform.position.z) + CenteringOffset, Quaternion.identity).GetComponent<TankExplosion>();
		tankExplo.CameraShake = ShakeCam;
	}

	void DoDamage()
	{
		int index = -1;
		// While Invincibility is active, no unit takes damage.
		if (PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility)
			return;
		
		if (GetComponent<MacroItemInformation>() != null)
		{
			index = GetComponent<MacroItemInformation>().MacroTileIndex;
		}

		// For items with a MacroItemInformation, per-soldier loss tracking is switched off during
		// the hits, and the total deaths are reported once afterwards as an item action.
		if (index != -1)
		{
			GameHistoriesManager.Instance.DisableLoseSoldier = true;
		}

		int deadSoldiers = 0;
		var squads = SoldiersManager.Instance.GetSquads(0);
		foreach(Squad currentSquad in squads)
		{			
			foreach(Unit currentUnit in currentSquad.Units)
			{
				// Squared distance that ignores Y, compared against AreaDamageSqr.
				if (GenericTool.GetDistanceWithoutYSq(currentUnit.Position, transform.position) < AreaDamageSqr)
				{
					currentUnit.Hit(Damage);

					if (currentUnit.Team == 0 && currentUnit.Life <= 0)
					{
						++deadSoldiers;
					}
				}
			}
		}

		if (index != -1)
		{
			if (deadSoldiers > 0)
				GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(deadSoldiers, GetComponent<MacroItemInformation>());
			GameHistoriesManager.Instance.DisableLoseSoldier = false;
		}
	}

	// Update is called once per frame
	void FixedUpdate () 
	{
		// LifeTime counts down here only to trigger the warning below at 1.5 seconds; the
		// destruction delay was already fixed in Initialize.
		LifeTime -= Time.deltaTime;
		transform.position += Velocity * Time.deltaTime;
		// The spin axis is horizontal and perpendicular to travel, so the Visual rolls forward at
		// 720 degrees per second.
		Vector3 axis = Vector3.Cross(Velocity.normalized, -Vector3.up);
		if (Visual != null)
		{
			Visual.transform.rotation = Quaternion.AngleAxis(m_angle, axis);
			m_angle += Time.deltaTime * 360 * 2;
		}

		List<Squad> squads = SoldiersManager.Instance.GetSquads(0);

		// A shield intercept destroys the bullet itself, so the contact checks are skipped.
		if (! EncounterPsychoMercs())
		{
			foreach (Squad currentSquad in squads)
			{
				foreach (Unit currentUnit in currentSquad.Units)
				{
					// Contact radius is 3 units (9 squared). The m_destroyed check stops later
					// units in the same loop from exploding the bullet again.
					if (GenericTool.GetDistanceWithoutYSq(currentUnit.Position, transform.position) < 9 && burstOnContact && !m_destroyed)
					{
						Explode();                                        
						if (WarningObject != null)
						{
							WarningObject.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Shoot");
							m_targetPosition = WarningObject.transform.position;
						}
						Destroy(gameObject);
						m_destroyed = true;
					}
				}
			}
		}
		// Once under 1.5 seconds remain, the marker plays Shoot a single time; clearing
		// WarningObject stops it from repeating.
		if (LifeTime < 1.5f && WarningObject != null)
		{
			WarningObject.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Shoot");
			m_targetPosition = WarningObject.transform.position;
			WarningObject = null;
		}
	}

	bool EncounterPsychoMercs()
	{
		// Shield interception only applies when an AntiCanon mercenary is present.
		if (!MercenariesManager.HasMercenary(MercenaryType.AntiCanon))
			return false;
		List<Squad> squads = SoldiersManager.Instance.GetSquads(0);

		foreach (Squad currentSquad in squads)
		{
			foreach (Unit u in currentSquad.Units)
			{
				MercenaryPsycho unit = u as MercenaryPsycho;
				if (unit == null)
					continue;
				// Squared catch radius is 9 plus the shield range squared; for example, range 4
				// gives 25, which is 5 units. Explode(false) skips damage.
				if (unit.Shield.IsOnLine() && (GenericTool.GetDistanceWithoutYSq(unit.Position, transform.position) < 9 + unit.Infos.ShieldRange*unit.Infos.ShieldRange))
				{
					unit.PlayShield();
					Explode(false);                                        
					if (WarningObject != null)
					{
						WarningObject.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Shoot");
						m_targetPosition = WarningObject.transform.position;
					}
					Destroy(gameObject);
					m_destroyed = true;
					return true;
				}
			}
		}
		return false;
	}
}
