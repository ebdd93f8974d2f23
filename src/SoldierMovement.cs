/*
 * Base strategy for placing squad units: subclasses override ResetUnitPosition, MoveGroup and
 * CouldUse, whose defaults report failure, failure and usable. The shared helpers translate a
 * squad while keeping its shape, test a candidate point against already used points and the
 * manager's free-position check, and return the squad's units in sorted order.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoldierMovement
{
	private readonly SoldiersManager    m_unitManager;
	
	protected SoldierMovement(SoldiersManager manager)
	{
		this.m_unitManager = manager;
	}
	
	public bool DebugShow
	{
		get;
		set;
	}
	
	public virtual bool ResetUnitPosition(Squad group, LineNormal line, Unit unitToReset)
	{
		return false;
	}
	
	public virtual bool MoveGroup(Squad group, LineNormal line)
	{
		return false;
	}

	public virtual bool CouldUse(Squad group, LineNormal line)
	{
		return true;
	}

	
	/// <summary>
	/// Keeps each live unit's offset from the previous center of mass: destination (2,0,0) with the
	/// center at the origin and target (10,0,10) becomes (12,0,10) plus the unit's own offset. Dead
	/// units are left alone; a positive radius adds a random XZ offset inside that circle.
	/// </summary>
	public void MoveGroupCurrentFormation(Squad squad, Vector3 destination, float unitRandomPositionRadius = -1)
	{
		Vector3 previouscenterOfMass = squad.CenterOfMass;
		
		foreach (Unit unit in squad.Units)
		{
			if (unit.IsDead)
				continue;
			
			Vector3 randomizePosition = new Vector3();
			if (unitRandomPositionRadius > 0)
			{
				Vector2 circlePosition = UnityEngine.Random.insideUnitCircle;
				randomizePosition = new Vector3(circlePosition.x, 0, circlePosition.y) * unitRandomPositionRadius;
			}
			
			Vector3 delta = unit.Destination - previouscenterOfMass;
			Vector3 pos = destination + delta + unit.OffsetFromWantedPosition + randomizePosition;
			unit.SetDestination(ref pos);
		}
	}
	
	public void MoveGroupLastFormation(Squad squad, Vector3 destination)
	{
		// Offsets here are taken from the center of destinations, and dead units are moved too.
		Vector3 squadCenterOfBarycenter = squad.ComputeCenterOfDestination();
		
		foreach (Unit unit in squad.Units)
		{
			Vector3 delta = unit.Destination - squadCenterOfBarycenter;
			Vector3 pos = destination + delta + unit.OffsetFromWantedPosition;
			unit.SetDestination(ref pos);
		}
	}
	
	protected bool IsPositionAvailable(Vector3 position, List<Vector3> usedPositions, float radius)
	{
		if (usedPositions != null)
		{
			foreach (Vector3 p in usedPositions)
			{
				// A point closer than three quarters of radius to a used point is rejected: radius
				// 2 gives 1.5, compared squared as 2.25.
				if (Vector3.SqrMagnitude(p - position) < radius * 0.75f * (radius * 0.75f))
				{
					return false;
				}
			}
		}
		
		var isPositionFree = this.m_unitManager.IsPositionFree(position);
		if (DebugShow)
		{
			ShowDebug(position, isPositionFree);
		}

		return isPositionFree;
	}

	public static List<Unit> OrderByOrderId(Squad group)
	{
		// Create a copy list to avoid sorted the orginal list (because it is not our goal)
		var ordereredUnits = new List<Unit>(group.Units);
		ordereredUnits.Sort();

		return ordereredUnits;
	}
	
	static Vector3 ShowDebug(Vector3 position, bool isPositionFree)
	{
		var debugColor = isPositionFree ? Color.green : Color.red;
		// Three two-unit rays crossing at position, green when free and red otherwise, shown for
		// 10 seconds.
		Debug.DrawRay(position - Vector3.up, 2 * Vector3.up, debugColor, 10);
		Debug.DrawRay(position - Vector3.left, 2 * Vector3.left, debugColor, 10);
		Debug.DrawRay(position - Vector3.forward, 2 * Vector3.forward, debugColor, 10);

		return position;
	}
}
