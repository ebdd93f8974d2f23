using System.Collections.Generic;
using UnityEngine;

// The ground cells taken by the units of a squad that stands still, so that other squads don't stop on them.
public class PresenceGrid
{
	const float CellSize = 1.5f;

	readonly HashSet<long> m_cells = new HashSet<long>();

	public PresenceGrid(Squad squad)
	{
		foreach (Unit unit in squad.Units)
			m_cells.Add(Cell(unit.Position));
	}

	public bool IsFree(Vector3 position)
	{
		return !m_cells.Contains(Cell(position));
	}

	static long Cell(Vector3 position)
	{
		return ((long)Mathf.FloorToInt(position.x / CellSize) << 32) ^ (uint)Mathf.FloorToInt(position.z / CellSize);
	}
}
