/*
 * Copies SupportCount into UBGaugeBonus when the node is applied, and resets that global to 0 when
 * it is unapplied.
 */
using UnityEngine;

public class UBGiveSupportNode : TechTreeNode
{
	public int SupportCount;
	
	public UBGiveSupportNode()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.UBGaugeBonus =  SupportCount;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.UBGaugeBonus =  0;
	}
}
