/*
 * Spreads a squad along a drawn line. CouldUse accepts a line when ten times its length exceeds
 * the squad's count times spacing; MoveGroup first tries one evenly spaced point per unit, and
 * otherwise re-lays the line with the squad spacing over repeated passes, accepting a point only
 * if a downward raycast finds no Not Walkable layer, the unit accepts it and it is clear of
 * earlier accepted points. ResetUnitPosition re-lays the even line and sends one unit back to the
 * point at its OrderId.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class SoldierMovementEven : SoldierMovement
{
	const float LineLengthFactor = 10;
	const int LineCountMinimum = 2;
	public SoldierMovementEven(SoldiersManager manager) : base(manager) 
	{
	}
	
	public override bool CouldUse(Squad group, LineNormal line)
	{
		// 8 units at spacing 1.5 need 12, so the line must be longer than 1.2.
		return group != null && line.Length * LineLengthFactor > group.Count * group.Spacing;
	}
	
	public override bool ResetUnitPosition(Squad group, LineNormal line, Unit unitToReset)
	{
		if (line.PointCount < 2)
		{
			return false;
		}

		if (!CouldUse(group, line))
		{
			return false;
		}
		
		this.DebugShow = true;

		int index = 0;
		
		// Even spacing puts the end units at the line's ends: length 12 and 5 units give 3. Max
		// keeps a single unit from dividing by zero.
		float spacing = line.Length / Mathf.Max(1, group.Count - 1);
		group.CurrentLine.Initialize(line, spacing);
		LineNormal current = group.CurrentLine;
		if (current.PointCount < 2)
		{
			return false;
		}
		
		LineNormal.LinePointNormal lpoint = current.GetPoint(unitToReset.OrderId);
		
		Vector3 pos = lpoint.Position;
		
		if (this.IsPositionWalkable(pos) && unitToReset.SetDestination(ref pos) && this.IsPositionAvailable(pos, null, group.Spacing / 2))
			index++;
		
		// Returns true once the line has points, whether or not the unit accepted its point.
		return true;
	}
	
	public override bool MoveGroup(Squad group, LineNormal line)
	{
		if (line.PointCount < 2)
		{
			return false;
		}
		if (!CouldUse(group, line))
		{
			return false;
		}
		
		this.DebugShow = true;
		
		int index = 0;
		
		float spacing = line.Length / Mathf.Max(1, group.Count - 1);
		group.CurrentLine.Initialize(line, spacing);
		LineNormal current = group.CurrentLine;
		if (current.PointCount < 2)
		{
			return false;
		}
		List<Unit> units = OrderByOrderId(group);
		
		Unit z = units[0];
		Unit u = units[units.Count - 1];
		
		Vector3 p0 = current.GetPosition(0);
		Vector3 p1 = current.GetPosition(current.PointCount - 1);
		
		float dist0 = Vector3.Distance(z.Position, p0);
		float dist1 = Vector3.Distance(z.Position, p1);
		float dist2 = Vector3.Distance(u.Position, p0);
		float dist3 = Vector3.Distance(u.Position, p1);
		
		// When sending the first unit to the last point and the last unit to the first point is
		// shorter in total, the unit order is reversed.
		if (dist0 + dist3 > dist1 + dist2)
		{
			units.Reverse();
		}
		// The even layout is tried only when it is wider than the squad spacing and the line
		// produced a point for every unit.
		if (spacing > group.Spacing)
		{
			if (current.PointCount < group.Count)
			{
				Logger.LogWarning(current.PointCount + " points generated " + group.Count + " needed");
				return false;
			}
			
			int count = 0;
			foreach (Unit unit in units)
			{
				LineNormal.LinePointNormal lpoint = current.GetPoint(count);
				unit.OrderId = count++;
				
				Vector3 pos = lpoint.Position;
				
				if (this.IsPositionWalkable(pos) && unit.SetDestination(ref pos))
					if (this.IsPositionAvailable(pos, null, group.Spacing / 2))
						index++;
			}
		}
		if (index != units.Count)
		{
			index = 0;
			List<Vector3> usedPositions = new List<Vector3>();
			float spacingRatio = 0;
			int count = units.Count;
			int loop = 0;
			// The fallback runs up to units.Count + 1 passes; each rebuilds the line with
			// spacingRatio lowered by one squad spacing and walks its points, moving on to the
			// next unit only when a point is accepted.
			while (count >= 0)
			{
				// try to reajust line
				count--;
				group.CurrentLine.Initialize(line, spacingRatio, group.Spacing);
				LineNormal current2 = group.CurrentLine;
				int count2 = current2.PointCount;
				
				for (int i = 0; i < count2; ++i)
				{
					LineNormal.LinePointNormal lpoint = current2.GetPoint(i);
					Unit unit = units[index];
					unit.OrderId = i;
					Vector3 pos = lpoint.Position;
					
					// SetDestination runs before the availability check; a rejected unit keeps
					// being offered the following points.
					if (this.IsPositionWalkable(pos) && unit.SetDestination(ref pos))
						if (this.IsPositionAvailable(pos, usedPositions, group.Spacing / 2.0f))
						{
							index++;
							usedPositions.Add(lpoint.Position);
						}
					if (index == units.Count)
						break;
				}
				if (index == units.Count)
					break;
				
				spacingRatio -= group.Spacing;
				loop++;
			}
		}

		if (index != group.Count)
		{
			Logger.LogWarning("Failed to distribute");
		}
		
		// Success means every unit of the squad got an accepted point.
		return index == group.Count;
	}
	
	bool IsPositionWalkable(Vector3 position)
	{
		RaycastHit hit;
		
		// The ray starts LineLengthFactor (10) above the point and reaches 15 down, so it covers 5
		// below it.
		var ray = new Ray(position + new Vector3(0, LineLengthFactor, 0), -Vector3.up);
		
		if (Physics.Raycast(ray, out hit, 15, 1 << LayerMask.NameToLayer("Not Walkable")))
		{
			Debug.DrawLine(ray.origin, ray.origin + ray.direction * 15, Color.red, 5);
			return false;
		}

		Debug.DrawLine(ray.origin, ray.origin + ray.direction * 15, Color.green, 5);
		return true;
	}
}
