/*
 * A behaviour-tree action that writes Value into ClassicGameplay's ReservePercentMaxValue and
 * succeeds at once.
 */
using System;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SetMaxReserveValue : BehaviorNode
{
    public float Value;

    protected override NodeState UpdateInternal()
    {
        ClassicGameplay.Instance.ReservePercentMaxValue = Value;
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SetMaxReserveValue() { Value = Value };
    }
}
