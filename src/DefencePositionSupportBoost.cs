/*
 * Copies SupportBoostOnDefense into the global DefenseSupportBoost when the node is applied, and
 * resets that global to 0 when it is unapplied.
 */
using UnityEngine;

public class DefencePositionSupportBoost : TechTreeNode
{
	public int SupportBoostOnDefense;
	
	public DefencePositionSupportBoost()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.DefenseSupportBoost =  SupportBoostOnDefense;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.DefenseSupportBoost =  0;
	}
}
