/*
 * Behaviour node that enables or disables the gameplay reserve according to Enable, then succeeds.
 */
using System;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class EnableReserve : BehaviorNode
{
    public bool Enable;

    protected override NodeState UpdateInternal()
    {
        ClassicGameplay.Instance.EnableReserve(Enable);
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new EnableReserve() { Enable = Enable };
    }
}
