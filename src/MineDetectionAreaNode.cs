/*
 * Writes AreaMultiplicateur into MineDetectionArea on apply; TechTreeRoot's defensive reset
 * restores it to 1.
 */
using UnityEngine;

public class MineDetectionAreaNode : TechTreeNode 
{
	public float AreaMultiplicateur;
	
	public MineDetectionAreaNode() 
    { 
    }

	public override void ApplyEffect()
	{
		GlobalsVariables.MineDetectionArea = AreaMultiplicateur;
	}
}
