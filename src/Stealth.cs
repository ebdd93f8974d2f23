/*
 * Sets the global Stealth flag when the node is applied and clears it when the node is unapplied.
 */
using UnityEngine;

public class Stealth : TechTreeNode 
{
	public Stealth()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.Stealth = true;
	}
	
	public override void UnApplyEffect() 
	{
		GlobalsVariables.Stealth = false;
	}
}
