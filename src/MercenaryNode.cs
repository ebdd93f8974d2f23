/*
 * Sets the MercenaryUnlocked global to true when the node is applied and to false when it is
 * unapplied.
 */
using UnityEngine;

public class MercenaryNode : TechTreeNode 
{
	public MercenaryNode()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.MercenaryUnlocked = true;
	}

	public override void UnApplyEffect()
	{
		GlobalsVariables.MercenaryUnlocked = false;
	}
}
