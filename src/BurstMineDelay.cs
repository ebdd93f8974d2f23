/*
 * Writes DelayMultiplicateur into MineBurstDelay on apply; TechTreeRoot's defensive reset restores
 * it to 1.
 */
using UnityEngine;

public class BurstMineDelay : TechTreeNode
{
	public float DelayMultiplicateur;
	
	public BurstMineDelay()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.MineBurstDelay = DelayMultiplicateur;
	}
}
