/*
 * A behaviour-tree action that sets whether the player may move and draw lines; both are allowed
 * by default, and it succeeds at once.
 */
using System;

[Serializable]
[CategorizeClass("Tuto")]
public class SetInputState : BehaviorNode
{
    public bool CanMove = true;
    public bool CanDrawLines = true;

    protected override NodeState UpdateInternal()
    {
        UI.Instance.InputsGameplay.CanMove = CanMove;
        UI.Instance.InputsGameplay.CanDrawLines = CanDrawLines;
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SetInputState() { CanMove = CanMove, CanDrawLines = CanDrawLines };
    }
}
