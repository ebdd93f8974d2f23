/*
 * Defines a tech tree node whose apply and unapply overrides change no state.
 */
using UnityEngine;

public class TerritoryExtend : TechTreeNode 
{
	public TerritoryExtend()
	{
	}
	
	public override void ApplyEffect()
	{
	}
	
	public override void UnApplyEffect()
	{
	}
}
