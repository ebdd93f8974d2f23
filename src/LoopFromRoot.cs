/*
 * Action node that tells the tree currently being run to restart from its root, then reports
 * Success.
 */
using System;
using Logger = DebugLogger.Logger;

[Serializable]
[CategorizeClass("Common")]
public class LoopFromRoot : BehaviorNode
{
    protected override NodeState UpdateInternal()
    {
        BehaviorTree.CurrentTree.LoopFromRoot();
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        LoopFromRoot node = new LoopFromRoot();
        return node;
    }
}
