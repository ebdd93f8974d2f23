/*
 * Copies SupportValue into MedalGaugeBonus when the node is applied, and resets that global to 0
 * when it is unapplied.
 */
using UnityEngine;

public class MedalGiveSupportNode : TechTreeNode
{
	public int SupportValue;
	
	public MedalGiveSupportNode()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.MedalGaugeBonus =  SupportValue;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.MedalGaugeBonus = 0;
	}
}
