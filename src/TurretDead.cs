/*
 * Falling turret projectile that deals 1000 damage to each unit of the squads from GetSquads(0)
 * within AreaDamage of it when it is despawned or destroyed, and also as soon as any such unit
 * comes within 5 units during FixedUpdate.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TurretDead : Projectile
{
	public Vector3 Target;
	
	public Vector3 Velocity;
	Vector3 m_startPosition;
	public int AreaDamage = 1;
	
	public float LifeTime = 1;
	
	[NonSerialized] [HideInInspector]
	public float LifeTimer = float.MaxValue;
	
	void Awake ()
	{
	}
	
	public void ThrowCanon()
	{
		this.LifeTimer = LifeTime;
	}
	
	public void Initialize()
	{
		this.m_startPosition = this.transform.position;
		this.transform.localScale = new Vector3(1, 1, 1);
		
		// Schedules the whole object's destruction after LifeTime; OnDestroy then applies the area
		// damage.
		Destroy(this.gameObject, this.LifeTime);
	}

	void OnDespawned(object sender, EventArgs e)
	{
		DoDamage();
	}
	
	void OnDestroy()
	{
		DoDamage();
	}
	
	void DoDamage()
	{
		List<Squad> enemySquads = SoldiersManager.Instance.GetSquads(0);
		foreach (Squad squad in enemySquads)
		{
			foreach (Unit unit in squad.Units)
			{
				if (GenericTool.GetDistanceWithoutYSq(unit.Position, this.transform.position) < (this.AreaDamage * this.AreaDamage))
				{
					unit.Hit(1000);
				}
			}
		}
	}
	// Update is called once per frame
	void FixedUpdate ()
	{
		if (this.LifeTimer < 0)
		{
			// Destroy(this) removes only this component, which runs OnDestroy and its damage.
			Destroy(this);
		}
		
		this.LifeTimer -= Time.deltaTime;
		
		//check squad for dmggggg
		List<Squad> enemySquads = SoldiersManager.Instance.GetSquads(0);
		foreach (Squad squad in enemySquads)
		{
			foreach (Unit unit in squad.Units)
			{
				// 25 is 5 squared.
				if (GenericTool.GetDistanceWithoutYSq(unit.Position, this.transform.position) < 25)
				{
					DoDamage();
					return;
				}
			}
		}
	}
}
