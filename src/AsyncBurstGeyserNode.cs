/*
 * Turns the GeyserAsyncBurst global flag on when the node is applied and off when it is unapplied.
 */
using UnityEngine;

public class AsyncBurstGeyserNode : TechTreeNode
{
	public AsyncBurstGeyserNode()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.GeyserAsyncBurst = true;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.GeyserAsyncBurst = false;
	}
}
