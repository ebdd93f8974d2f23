/*
 * Sets MercsReviveCount to the fixed value 1 on apply, whatever it held before, and to 0 on
 * unapply.
 */
using UnityEngine;

public class MerceReviveNode : TechTreeNode 
{
	public MerceReviveNode()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.MercsReviveCount = 1;
	}

	public override void UnApplyEffect()
	{        
		GlobalsVariables.MercsReviveCount = 0;
	}
}
