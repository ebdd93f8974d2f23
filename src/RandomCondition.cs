/*
 * Condition node that succeeds with a chance of Percent out of 100. For example, Percent 30
 * succeeds when the draw from 0 to 100 falls below 30. A Percent of 0 or less never succeeds.
 */
using System;
using Logger = DebugLogger.Logger;

[Serializable]
[CategorizeClass("Common")]
public class RandomCondition : BehaviorNode
{
    public float Percent;

    protected override NodeState UpdateInternal()
    {
        if (UnityEngine.Random.Range(0f, 100f) < Percent)
            return NodeState.Success;
        else
            return NodeState.Fail;
    }

    protected override BehaviorNode CopyInternal()
    {
        RandomCondition node = new RandomCondition();
        node.Percent = Percent;

        return node;
    }
}
