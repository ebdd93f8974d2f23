/*
 * Turns the SalesAmount percent into a multiplier for the global of the group chosen by Sales, and
 * restores that group's multiplier to 1.0 on unapply.
 */
using UnityEngine;

public class SalesNode : TechTreeNode 
{
	public SalesGroups Sales;
	public int SalesAmount;
	
	public SalesNode()
    {
	}

	public override void ApplyEffect()
	{
		switch( Sales )
		{
		case SalesGroups.UB:
			// For example, SalesAmount 20 gives 1 - 0.2 = 0.8. The float cast keeps the division
			// from truncating to 0.
			GlobalsVariables.SalesUB = 1.0f - (((float)SalesAmount)/100.0f); 
			break;
		case SalesGroups.TRAPS:
			GlobalsVariables.SalesTraps = 1.0f - (((float)SalesAmount)/100.0f); 
			break;
		case SalesGroups.TROOPS:
			GlobalsVariables.SalesTroops = 1.0f - (((float)SalesAmount)/100.0f); 
			break;
		}
	}
	
	public override void UnApplyEffect()
	{
		switch( Sales )
		{
		case SalesGroups.UB:
			GlobalsVariables.SalesUB = 1.0f; 
			break;
		case SalesGroups.TRAPS:
			GlobalsVariables.SalesTraps = 1.0f; 
			break;
		case SalesGroups.TROOPS:
			GlobalsVariables.SalesTroops = 1.0f; 
			break;
		}
	}
}
