/*
 * Defines a root node with no apply effect. Its reset chooses between the defensive globals (mine
 * multipliers back to 1, bunker spawn values to 0) and the offensive MineSweepedPercent (set to
 * 0).
 */
using UnityEngine;

public class TechTreeRoot : TechTreeNode 
{
	public TechTreeRoot()
	{
	}

	public override void ApplyEffect()
	{
	}

	/// <summary>
	/// This is an overload taking a bool rather than an override, so the caller must state which
	/// tree to reset.
	/// </summary>
	public void UnApplyEffect( bool defensiveTree )
	{
		if ( defensiveTree )
		{
			UnApplyDefensiveEffect();
		}
		else
		{
			UnApplyOffensiveEffect();
		}
	}
	
	private void UnApplyDefensiveEffect()
	{
		GlobalsVariables.MineBurstDelay = 1;
		GlobalsVariables.MineBurstAreaMultiplicator = 1;
		GlobalsVariables.MineDetectionArea = 1;
		GlobalsVariables.BunkerSpawnRate = 0;
		GlobalsVariables.BunkerSpawnDistance = 0;
	}

	private void UnApplyOffensiveEffect()
	{
		GlobalsVariables.MineSweepedPercent = 0;
	}
}
