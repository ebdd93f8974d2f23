/*
 * Stores PercentHPBoost as a fraction in MercsHPBoost, and resets that global to 0 when the node
 * is unapplied.
 */
using UnityEngine;

public class IncreaseMercsHP : TechTreeNode 
{
	public int PercentHPBoost;
	
	public IncreaseMercsHP()
	{
	}

	public override void ApplyEffect()
	{
		// Dividing by the float 100.0f keeps the fraction, so 25 becomes 0.25 rather than 0.
		GlobalsVariables.MercsHPBoost = PercentHPBoost/100.0f;
	}
	
	public override void UnApplyEffect()
	{        
		GlobalsVariables.MercsHPBoost = 0;
	}
}
