/*
 * Resets the current behavior tree as an action and then reports Success; the node keeps no state
 * of its own.
 */
using System;

[Serializable]
[CategorizeClass("Common")]
public class ResetTreeAction : BehaviorNode
{
	protected override NodeState UpdateInternal()
	{
		BehaviorTree.CurrentTree.Reset();
        return NodeState.Success;
	}

    protected override BehaviorNode CopyInternal()
    {
        var action = new ResetTreeAction();
        return action;
    }
}
