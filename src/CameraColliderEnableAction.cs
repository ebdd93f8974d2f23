/*
 * A behaviour-tree action that enables or disables, by name, the colliders on the children of the
 * scene's CameraColliders object. It always succeeds, even when that object is missing.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Camera")]
public class CameraColliderEnableAction : BehaviorNode
{
    public string ColliderName;
    public bool Enable;

    public CameraColliderEnableAction()
    {
    }

    public CameraColliderEnableAction(string colliderName, bool enable)
    {
        ColliderName = colliderName;
        Enable = enable;
    }

    protected override NodeState UpdateInternal()
    {
        CameraColliders colliders = UnityEngine.Object.FindObjectOfType(typeof(CameraColliders)) as CameraColliders;
        if (colliders == null)
        {
            return NodeState.Success;
        }

        // Every direct child with that name is switched, not only the first; grandchildren are not
        // searched.
        for (int i = 0; i < colliders.transform.childCount; i++)
        {
            Transform child = colliders.transform.GetChild(i);
            if (child.name == ColliderName)
            {
                // This assumes each matching child has a collider.
                child.gameObject.collider.enabled = Enable;
            }
        }

        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new CameraColliderEnableAction(ColliderName, Enable);
    }
}
