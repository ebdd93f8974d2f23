/*
 * Sets PowerUpsLevel slot 3 to level 3 on apply; unapplying sets it to 0, whichever node last set
 * it.
 */
using UnityEngine;

public class UnlockGaugePowerUp : TechTreeNode 
{
	public UnlockGaugePowerUp()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.PowerUpsLevel[3] = 3;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.PowerUpsLevel[3] = 0;
	}
}
