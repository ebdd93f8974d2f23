/*
 * Keeps returning Running until ClassicGameplay's current gauge drops below 10, then succeeds. A
 * gauge already under 10 succeeds on the first update.
 */
using Soldiers;
using System;


[Serializable]
[CategorizeClass("Micro")]
public class UseReserveAction : BehaviorNode
{



    protected override NodeState UpdateInternal()
    {
        if (ClassicGameplay.Instance.GetCurrentGauge() < 10)
        {
            return NodeState.Success;
        }
        return NodeState.Running;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        UseReserveAction node = new UseReserveAction(); ;
        return node;
    }
}
