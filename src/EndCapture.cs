/*
 * Behaviour node that ends the current capture point's capture when one exists, and succeeds
 * either way.
 */
using System;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class EndCapture : BehaviorNode
{
    protected override NodeState UpdateInternal()
    {
        if (CapturePoint.CurrentPoint != null)
        {
            CapturePoint.CurrentPoint.EndCapture();
        }
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new EndCapture();
    }
}
