/*
 * Turns the gameplay overlay camera on or off to match Active in one update and succeeds; a copy
 * keeps Active.
 */
using System;

[Serializable]
[CategorizeClass("Micro/Camera")]
public class ActiveOverlayCamera : BehaviorNode
{
    public bool Active;

    protected override NodeState UpdateInternal()
    {
        ClassicGameplay.Instance.OverlayCamera.SetActive(Active);
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new ActiveOverlayCamera() { Active = Active };
    }
}
