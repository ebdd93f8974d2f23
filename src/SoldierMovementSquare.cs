/*
 * Positions a squad's units: one method moves a single unit back onto its slot along a line, and
 * the other lays the whole squad out in a roughly square block behind the line's first point. A
 * slot counts only when the unit accepts the destination and the spot is free within half the
 * squad spacing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class SoldierMovementSquare : SoldierMovement
{
    private const float MinimumLength = 0.001f;

	/// <summary>
	/// Number of consecutive failed placements allowed before MoveGroup gives up; each success
	/// resets the count.
	/// </summary>
	private const int maxTries = 20;
	
	public SoldierMovementSquare(SoldiersManager manager) : base(manager)
	{}
	
	public override bool ResetUnitPosition(Squad group, LineNormal line, Unit unitToReset)
	{
		if(!CouldUse(group, line))
			return false;
		DebugShow = true;
		int padding = 0;
		// Gap between slots, so the first and last units span the whole line; Max keeps a one-unit
		// squad from dividing by zero.
		float length = line.Length / Mathf.Max(1, group.Count - 1);
		
		group.CurrentLine.Initialize(line, length);
		LineNormal localLine = group.CurrentLine;
		
		LineNormal.LinePointNormal normal = localLine.GetPoint(unitToReset.OrderId);
		Vector3 pos = normal.Position;
		
		if (unitToReset.SetDestination(ref pos) && IsPositionAvailable(pos, null, group.Spacing / 2.0f))
		{
			padding++;
		}
				
		return true;
	}
	
	public override bool MoveGroup(Squad group, LineNormal line)
	{
		List<Unit> units = SoldierMovement.OrderByOrderId(group);
		
		LineNormal.LinePointNormal normalPos = line.GetPoint(0);
		Vector3 startPos = normalPos.Position;
		
		Vector3 forward = normalPos.Normal;
		
		forward.y = 0;
		
		float magn = forward.magnitude;
		
		if (magn <= MinimumLength)
		{
			forward = Vector3.forward;
		}
		else
		{
			forward = forward / magn;
		}
		
		Vector3 sideDirection = new Vector3(forward.z, 0, -forward.x);
		
		// Row width is the floor of the square root, so 10 units give rows of 3; minTotal starts
		// at half the width so that each row is centered on the start point.
		int soldiersInLine = (int) Mathf.Sqrt(units.Count);
		
		int currentLine = 0;
		int minTotal = soldiersInLine / 2;
		
		int offset = 0;
		
		Vector3 startPos2 = startPos;
		
		int maxTriesMinus = maxTries;
		
		for (int i = 0; i < units.Count;)
		{
			Unit serie = units[i];
			serie.OrderId = i;
			
			startPos = startPos2 - (group.Spacing * ((minTotal * sideDirection) + (offset * forward)));
			
			if (serie.SetDestination(ref startPos) && IsPositionAvailable(startPos, null, group.Spacing / 2.0f))
			{
				i++;
				maxTriesMinus = maxTries;
			}
			else if((maxTriesMinus = maxTriesMinus - 1) <= 0) {
				return false;
			}
	
			if (currentLine + 1 >= soldiersInLine)
			{
				int left = units.Count - i;

				currentLine = 0;
				offset++;
				
				if (left > soldiersInLine)
				{
					minTotal = soldiersInLine / 2;
				}
				else
				{
					minTotal = left / 2;
				}				
			}
			else
			{
				minTotal--;
				
				currentLine++;
			}
		}
		
		return true;
	}
}
