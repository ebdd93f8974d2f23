using System.Collections.Generic;
using UnityEngine;

// Where the boss's rocket launcher drops its mines: the corners and the middle of a rectangle around the player's squad.
public static class CannonMineLauncher
{
	public const float HalfWidth = 4f;
	public const float HalfDepth = 2.5f;

	public static List<Vector3> GetRectanglePositions()
	{
		Vector3 center = SoldiersManager.Instance.GetSquad(0).CenterOfMass;
		List<Vector3> positions = new List<Vector3>();
		for (int x = -1; x <= 1; x++)
			for (int z = -1; z <= 1; z += 2)
				positions.Add(center + new Vector3(x * HalfWidth, 0f, z * HalfDepth));
		return positions;
	}
}
