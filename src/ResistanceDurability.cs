/*
 * Copies ResistanceDurabilityValue into the global PowerUpDurability when the node is applied, and
 * resets PowerUpDurability to 0 when it is unapplied.
 */
using UnityEngine;

public class ResistanceDurability : TechTreeNode 
{
	public float ResistanceDurabilityValue;
	
	public ResistanceDurability()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.PowerUpDurability = ResistanceDurabilityValue;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.PowerUpDurability = 0;
	}
}
