/*
 * Routes PVBonusPercent (50 by default) to the single PV bonus global that matches ItemTarget on
 * apply, and sets that same global to 0 on unapply. Because each node touches only one global,
 * nodes with different targets can be active together.
 */
using UnityEngine;

public class IncreaseDefenseNode : TechTreeNode
{		
	public CommonLoader.SpecialItem ItemTarget;
	public float PVBonusPercent = 50.0f;
	
	public IncreaseDefenseNode()
    {
	}

	public override void ApplyEffect()
	{
		// Soldiers maps to PVBonusTrackers. A target other than these five matches no branch and
		// leaves every global unchanged.
		if (ItemTarget == CommonLoader.SpecialItem.Tank)
		{
			GlobalsVariables.PVBonusTank = PVBonusPercent;
		}
		else if(ItemTarget == CommonLoader.SpecialItem.Turret)
		{
			GlobalsVariables.PVBonusTurret = PVBonusPercent;
		}
		else if(ItemTarget == CommonLoader.SpecialItem.Soldiers)
		{
			GlobalsVariables.PVBonusTrackers = PVBonusPercent;
		}
		else if(ItemTarget == CommonLoader.SpecialItem.RotoTank)
		{
			GlobalsVariables.PVBonusRotoTank = PVBonusPercent;
		}
		else if(ItemTarget == CommonLoader.SpecialItem.Van)
		{
			GlobalsVariables.PVBonusVan = PVBonusPercent;
		}
	}
    
	public override void UnApplyEffect()
	{
		// Uses the same mapping as ApplyEffect, so ItemTarget must keep its value between apply
		// and unapply for the right global to be cleared.
		if(ItemTarget == CommonLoader.SpecialItem.Tank)
		{
			GlobalsVariables.PVBonusTank = 0;
		}
		else if(ItemTarget == CommonLoader.SpecialItem.Turret)
		{
			GlobalsVariables.PVBonusTurret = 0;
		}
		else if(ItemTarget == CommonLoader.SpecialItem.Soldiers)
		{
			GlobalsVariables.PVBonusTrackers = 0;
		}
		else if(ItemTarget == CommonLoader.SpecialItem.RotoTank)
		{
			GlobalsVariables.PVBonusRotoTank = 0;
		}
		else if(ItemTarget == CommonLoader.SpecialItem.Van)
		{
			GlobalsVariables.PVBonusVan = 0;
		}
	}
}
