/*
 * Sets PowerUpsLevel slot 3 to level 1 on apply and to 0 on unapply. Other nodes also write this
 * slot.
 */
using UnityEngine;

public class SpawnTankLog : TechTreeNode 
{
	public SpawnTankLog()
    {
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.PowerUpsLevel[3] = 1;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.PowerUpsLevel[3] = 0;
	}       
}
