/*
 * Switches cinematic mode in one update and always succeeds: it plays the CinematicMode tween
 * toward 0 when Active and toward 1 otherwise, and hides both top anchors and blocks movement, or
 * the reverse.
 */
using System;

[Serializable]
[CategorizeClass("Micro")]
public class ActiveCinematicModeAction : BehaviorNode
{
    public bool Active;

    protected override NodeState UpdateInternal()
    {
        new PlayTween("CinematicMode", Active ? 0 : 1).Update();
        UI.Instance.AnchorTopLeft.SetActive(!Active);
        UI.Instance.AnchorTopRight.SetActive(!Active);
        UI.Instance.InputsGameplay.CanMove = !Active;
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new ActiveCinematicModeAction() { Active = Active };
    }
}
