/*
 * A behaviour-tree action that destroys every child of the object found by DecorsName but keeps
 * that object. It succeeds even when no such object exists.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class RemoveDecors : BehaviorNode
{
    public string DecorsName = "Decors";

    protected override NodeState UpdateInternal()
    {
        GameObject decors = GameObject.Find(DecorsName);
        if (decors != null)
        {
            // Destroy waits until the end of the frame, so childCount and the indices stay stable
            // during the loop.
            for (int i = 0; i < decors.transform.childCount; i++)
            {
                GameObject.Destroy(decors.transform.GetChild(i).gameObject);
            }
        }
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new RemoveDecors() { DecorsName = DecorsName };
    }
}
