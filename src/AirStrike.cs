/*
 * Applying sets PowerUpsLevel slot 3 to level 2, and unapplying resets that slot to 0.
 */
using UnityEngine;

public class AirStrike : TechTreeNode
{
	public AirStrike()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.PowerUpsLevel[3] = 2 ;
	}

	public override void UnApplyEffect()
	{
		GlobalsVariables.PowerUpsLevel[3] = 0;
	}
}
