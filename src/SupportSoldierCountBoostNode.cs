/*
 * Copies SoldierBoost into the global SoldierSupportBoost when the node is applied, and resets
 * that global to 0 when it is unapplied.
 */
using UnityEngine;

public class SupportSoldierCountBoostNode : TechTreeNode
{
	public int SoldierBoost;
	
	public SupportSoldierCountBoostNode()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.SoldierSupportBoost =  SoldierBoost;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.SoldierSupportBoost =  0;
	}
}
