/*
 * Action node that finds a GameObject by name and sets every direct child active or inactive
 * according to Activate. It always reports Success, even when no object is found.
 */
using System;
using UnityEngine;
using Logger = DebugLogger.Logger;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class EnableGameObjectChildren : BehaviorNode
{
    public string GameObjectName;
    public bool Activate;

    protected override NodeState UpdateInternal()
    {
        GameObject go = GameObject.Find(GameObjectName);

        if (go != null)
        {
            // Only direct children change. Deeper descendants keep their own flag, though they
            // stop being active in the hierarchy when their parent is off.
            for (int i = 0; i < go.transform.childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                child.SetActive(Activate);
            }
        }

        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        EnableGameObjectChildren node = new EnableGameObjectChildren();
        node.GameObjectName = GameObjectName;
        node.Activate = Activate;

        return node;
    }
}
