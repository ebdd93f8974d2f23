/*
 * A behaviour-tree action that points the camera at a named spawn point over MoveDuration, or
 * releases it from a forced position.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Camera")]
public class SetCameraTarget : BehaviorNode
{
    public string WorldTagName;
    public float MoveDuration;

    protected override NodeState UpdateInternal()
    {
        // An empty or null tag releases the forced camera position and leaves the duration and
        // target as they were.
        if (string.IsNullOrEmpty(WorldTagName))
        {
            UI.Instance.ForceCameraPosition = false;
            return NodeState.Success;
        }

        UI.Instance.MoveDuration = MoveDuration;
        // The duration is set before the movement is initialised, and the target and force flag
        // are set after it.
        UI.Instance.InitialiseCameraMovement();
        UI.Instance.CameraForcedPosition = GameplayHelper.GetSpawnPoint(WorldTagName).position;
        UI.Instance.ForceCameraPosition = true;
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SetCameraTarget() { WorldTagName = WorldTagName, MoveDuration = MoveDuration };
    }
}
