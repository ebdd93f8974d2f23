/*
 * Behavior node that succeeds once the current combo chain is above zero. Until then it resets the
 * whole current tree and reports Running.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro")]
public class WaitForComboAction : BehaviorNode
{
    public WaitForComboAction()
    {
    }

    protected override NodeState UpdateInternal()
    {
        if (ClassicGameplay.Instance.CurrentComboChain() > 0)
        {
            return NodeState.Success;
        }
        else
        {
            // The reset applies to the entire current tree, not only this node, before Running is
            // returned.
            BehaviorTree.CurrentTree.Reset();
            return NodeState.Running;
        }
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        var node = new WaitForComboAction();

        return node;
    }
}
