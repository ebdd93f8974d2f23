/*
 * Sets the global DividEnable flag when the node is applied and clears it when the node is
 * unapplied.
 */
using UnityEngine;

public class DivideNode : TechTreeNode
{
	public DivideNode()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.DividEnable = true;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.DividEnable = false;
	}
}
