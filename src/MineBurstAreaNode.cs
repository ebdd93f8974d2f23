/*
 * Writes AreaMultiplicator into MineBurstAreaMultiplicator on apply; TechTreeRoot's defensive
 * reset restores it to 1.
 */
using UnityEngine;

public class MineBurstAreaNode : TechTreeNode 
{
	public float AreaMultiplicator;

	public MineBurstAreaNode() 
    { 
    }

	public override void ApplyEffect()
	{
		GlobalsVariables.MineBurstAreaMultiplicator = AreaMultiplicator;
	}
}
