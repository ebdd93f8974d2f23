/*
 * Returns Running on every update until ClassicGameplay reports it is initialized, then Success.
 * The node keeps no state, so it can be reused without a Reset.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro")]
public class WaitGameplayInitialized : BehaviorNode
{
    public WaitGameplayInitialized()
    {
    }

    protected override NodeState UpdateInternal()
    {
        if (ClassicGameplay.Instance.Initialized == false)
            return NodeState.Running;

        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        var action = new WaitGameplayInitialized();
        return action;
    }
}
