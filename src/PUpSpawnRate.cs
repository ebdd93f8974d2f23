/*
 * Sets PowerUpDropChanceUpgrade to SpawnRate (2 by default) on apply; unapplying restores the
 * neutral factor 1, not 0.
 */
using UnityEngine;

public class PUpSpawnRate : TechTreeNode
{
	public float SpawnRate = 2;
	
	public PUpSpawnRate()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.PowerUpDropChanceUpgrade = SpawnRate;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.PowerUpDropChanceUpgrade = 1;
	}
}
