/*
 * Writes LevelUnlockedCount (1 by default) into FirstTileUnlockCount on apply, and resets that
 * global to 0 on unapply.
 */
using UnityEngine;

public class UnlockFirstTiles : TechTreeNode 
{
    public int LevelUnlockedCount = 1;
	
	public UnlockFirstTiles()
    {
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.FirstTileUnlockCount = LevelUnlockedCount;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.FirstTileUnlockCount = 0;
	}
}
