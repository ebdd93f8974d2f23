/*
 * Sets TeslaSize to Size (2 by default) on apply, and back to 1 on unapply.
 */
using UnityEngine;

public class TeslaSize : TechTreeNode
{	
	public int Size = 2;
	
	public TeslaSize()
	{
	}

	public override void ApplyEffect()
	{
		GlobalsVariables.TeslaSize = Size;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.TeslaSize = 1;
	}
}
