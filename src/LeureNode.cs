/*
 * Sets the ActiveLeure global flag when the node is applied and clears it when the node is
 * unapplied.
 */
using UnityEngine;

public class LeureNode : TechTreeNode 
{
	public LeureNode()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.ActiveLeure = true;	
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.ActiveLeure = false;	
	}
}
