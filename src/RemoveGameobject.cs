/*
 * A behaviour-tree action that destroys the active object found by GameObjectName. It returns
 * Success whether or not such an object was found.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class RemoveGameobject : BehaviorNode
{
    public string GameObjectName;

    protected override NodeState UpdateInternal()
    {
        GameObject go = GameObject.Find(GameObjectName);
        if (go != null)
        {
            GameObject.Destroy(go);
        }
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new RemoveGameobject() { GameObjectName = GameObjectName };
    }
}
