/*
 * Writes SpawnDistance into BunkerSpawnDistance on apply; TechTreeRoot's defensive reset sets it
 * back to 0.
 */
using UnityEngine;

public class BunkerSpawnDistanceUp : TechTreeNode
{
	public float SpawnDistance;

	public BunkerSpawnDistanceUp()
		{
		}

	public override void ApplyEffect()
	{
		GlobalsVariables.BunkerSpawnDistance = SpawnDistance;
	}
}
