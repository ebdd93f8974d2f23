/*
 * Writes SpawnRate into BunkerSpawnRate on apply; TechTreeRoot's defensive reset sets it back to
 * 0.
 */
using UnityEngine;

public class BunkerSpawnRateUp : TechTreeNode
{
	public float SpawnRate;
	
	public BunkerSpawnRateUp()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.BunkerSpawnRate = SpawnRate;
	}
}
