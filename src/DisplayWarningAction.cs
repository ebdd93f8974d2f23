/*
 * Behaviour node that shows or hides the gameplay warning according to Display, then succeeds.
 */
using System;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class DisplayWarningAction : BehaviorNode
{
    public bool Display;

    protected override NodeState UpdateInternal()
    {
        ClassicGameplay.Instance.SetWarning(Display);
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new DisplayWarningAction() { Display = Display };
    }
}
