/*
 * Switches the TechTreeActivated flag on or off for the item entry whose MicroItem equals
 * ItemTarget and whose UpgradeIndex equals TargetUpgrade.
 */
using UnityEngine;

public class EnableNode : TechTreeNode 
{
	public CommonLoader.SpecialItem ItemTarget;
	public int TargetUpgrade;
	
	public EnableNode()
	{
	}

	public override void ApplyEffect()
	{
		SetTreeEnable(true);
	}
	
	
	public override void UnApplyEffect()
	{
		SetTreeEnable(false);
	}
	
	private void SetTreeEnable( bool enableItem )
	{
		// Nothing changes while MacroLevelCommon.Instance is null.
		if ( MacroLevelCommon.Instance == null )
		{
			return;
		}
		foreach ( ItemInfos itemInfo in MacroItemInfos.Instance.Items )
		{
			if ( itemInfo.MicroItem == ItemTarget &&
				itemInfo.UpgradeIndex == TargetUpgrade )
			{
				itemInfo.TechTreeActivated = enableItem;
				// Only the first matching entry is updated; any later entry with the same item and
				// upgrade keeps its flag.
				return;
			}
		}
	}
}
