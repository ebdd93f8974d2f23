/*
 * A behaviour-tree action that sets the UI camera offset to Offset and succeeds at once.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Camera")]
public class SetCameraOffset : BehaviorNode
{
    public Vector3 Offset;

    protected override NodeState UpdateInternal()
    {
        UI.Instance.CameraOffset = Offset;
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SetCameraOffset() { Offset = Offset };
    }
}
