/*
 * Writes BurstRate (0.25 by default) into GeyserBurstRate on apply, and resets that global to 0 on
 * unapply.
 */
using UnityEngine;

public class GeyserIncreaseBurstRate : TechTreeNode 
{
	public float BurstRate = 0.25f;
	
	public GeyserIncreaseBurstRate()
	{
	}
	
	public override void ApplyEffect()
	{ 
		GlobalsVariables.GeyserBurstRate = BurstRate;
	}
	
	public override void UnApplyEffect()
	{   
		GlobalsVariables.GeyserBurstRate = 0;
	}
}
