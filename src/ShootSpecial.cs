/*
 * A spinning special projectile built on Shoot that ShootManager advances through UpdateInternal.
 * Each frame it counts down LifeTime, moves and rotates its sprite, and on expiry calls the
 * inherited DoDamage before asking to be removed; with KillUnits set it also hits, every frame,
 * any unit of the squads from GetSquads(0) within the damage radius of its travelled position. The
 * Unit overload of DoDamage handles leader capture, the invincibility power-up, direct damage and
 * push, then area damage and push on the target's squad mates, bracketing the hits with
 * DisableLoseSoldier when the shot came from an item.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

class ShootSpecial : Shoot
{
	public		float				        RotationSpeed;
	public                      float       Rotation;
	public                      bool        Static;
	public                      bool        KillUnits;
	/// <summary>
	/// Stored squared so it compares directly with squared distances.
	/// </summary>
	float                                   m_damageRadiusSqr;
	/// <summary>
	/// Displacement accumulated since creation; added to the start position it gives the point used
	/// for kill checks.
	/// </summary>
	Vector3                                 m_deplacement           = Vector3.zero;
	
	public          ShootSpecial(Vector3 position, float damageRadius) : base(position)
	{
		this.m_damageRadiusSqr = damageRadius * damageRadius;
	}
	
	public bool UpdateInternal()
	{
		this.LifeTime -= Time.deltaTime;
		
		// A static shot only counts down here and never moves, spins or damages.
		if (this.Static == true)
		{
			return this.LifeTime > 0;
		}
		
		//distance fait
		this.m_deplacement += this.Velocity * Time.deltaTime;
		
		Vector3 pos = this.Sprite.offset + this.Velocity * Time.deltaTime;
		this.Sprite.SetPosition(pos);
		this.Sprite.SetDrawLayer(-(int)((pos.x + pos.z) * 1000 + pos.x - pos.z) + (int)(pos.y * 0));
		this.Rotation += this.RotationSpeed * Time.deltaTime;
		this.Sprite.SetRotation(this.Rotation);
		this.Sprite.SetColor(Color.black);
		
		if (this.LifeTime < 0)
		{
			DoDamage();
			
			return false;
		}
		
		if (this.KillUnits == false)
			return true;
		
		//check squad for dmggggg
		List<Squad> enemySquads = SoldiersManager.Instance.GetSquads(0);
		foreach (Squad squad in enemySquads)
		{
			
			foreach (Unit unit in squad.Units)
			{
				// Unit positions are shifted by 0.67 on each axis before the squared distance
				// test, and a unit that stays inside the radius is hit again on every frame.
				if (GenericTool.GetDistanceWithoutYSq((unit.Position + Vector3.one * 0.67f), this.m_startPosition + m_deplacement) < this.m_damageRadiusSqr)
				DoDamage(unit);
			}
		}
		
		return true;
	}
	
	public void DoDamage(Unit target)
	{
		if (target == null)
			return;
		
		// Capture runs before the dead check, so even a dead leader gets its prisoner timer set.
		if (target.IsLeader == true)
			CaptureLeader(target);
		
		if (target.IsDead == true)
			return;
		
		//invincible powerup
		if (target.Squad.PowerUpConsumed == true && PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility && target.Team == (int)TeamInformations.TeamPlayer)
			return;
		
		Vector3 directionProjectile = this.Velocity.normalized;
		
		// An index of -1 means the shot has no emitter item.
		if (this.EmitterItemIndex != -1)
			GameHistoriesManager.Instance.DisableLoseSoldier = true;
		
		ApplyDamage(target, directionProjectile);
		
		ApplyDamageArea(target, directionProjectile);
		
		if (this.EmitterItemIndex != -1)
			GameHistoriesManager.Instance.DisableLoseSoldier = false;
	}
	
	void ApplyDamage(Unit target, Vector3 directionProjectile)
	{
		// True when the unit was alive before this hit, so a soldier lost to an item is counted
		// only on the hit that takes Life from above zero to zero or below.
		bool wasDying = target.Life > 0;
		
		target.Hit(this.Damage);
		
		if (wasDying == true && this.EmitterItemIndex != -1 && target.Team == (int)TeamInformations.TeamPlayer && target.Life <= 0)
		{
			GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(1, this.EmitterItemIndex);
		}
		
		Vector3 pos = target.Position;
		// An existing push keeps its InitialPosition, so the new push starts from the same anchor.
		// Leaders get a tenth of the base force.
		if (target.PushForce != null)
			pos = target.PushForce.InitialPosition;
		
		target.PushForce = new PushUnit();
		float pushBaseForce = target.TeamInformation.PushBaseForce;
		if (target.IsLeader == true)
			pushBaseForce = pushBaseForce / 10;
		
		target.PushForce.InitialPosition = pos;
		target.PushForce.Direction = directionProjectile * (pushBaseForce);
		target.PushForce.Timer = target.TeamInformation.PushDuration;
		target.PushForce.SuperiorHit = true;
	}
	
	void ApplyDamageArea(Unit target, Vector3 directionProjectile)
	{
		Squad squad = target.Squad;
		if (squad == null)
			return;
		
		foreach (Unit unit in squad.Units)
		{
			if (unit == target)
				continue;
			
			Vector3 direction = unit.Position - target.Position;
			// might be useless but here we go :)
			direction.y = 0;
			
			float distance = target.TeamInformation.PushAroundDistance;
			if (direction.sqrMagnitude < (distance * distance))
			{
				float length = direction.magnitude;
				direction.Normalize();
				
				bool wasDying = unit.Life > 0;
				
				unit.Hit(this.AreaDamage);
				
				if (wasDying == true && this.EmitterItemIndex != -1 && unit.Team == (int)TeamInformations.TeamPlayer && unit.Life <= 0)
				{
					GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(1, this.EmitterItemIndex);
				}
				
				// cause a push only for units which are in the angle
				if (Vector3.Dot(direction, directionProjectile) > 0.5f)
				{
					Vector3 pos = unit.Position;
					if (unit.PushForce != null)
						pos = unit.PushForce.InitialPosition;
					
					// fake quadratic evaluation
					float force = Mathf.Lerp(0, target.TeamInformation.PushBaseForce, length / distance);
					force = target.TeamInformation.PushBaseForce - force;
					if (unit.IsLeader == true)
						force = force / 10;
					
					direction.y = 0;
					direction.Normalize();
					unit.PushForce = new PushUnit { Direction = direction * force, Timer = target.
						TeamInformation.PushDuration, InitialPosition = pos };
				}
			}
		}
	}
	
	void CaptureLeader(Unit target)
	{
		// Sets a one-second prisoner timer and resets the timer on an attached PrisonnerSoldier
		// when one exists.
		target.PrisonnerTimer = 1.0f;
		if (target.Prisonner != null)
			target.Prisonner.GetComponent<PrisonnerSoldier>().ResetTimer();
	}
}
