/*
 * Behaviour-tree node that finds an object by name and sets the speed of one named clip on it. It
 * succeeds at once, even when the object or its Animation is not found.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class ModifyAnimationSpeed : BehaviorNode
{
    public string GameObjectName;
    public string AnimationName;
    public float Speed = 1f;

    protected override NodeState UpdateInternal()
    {
        GameObject go = GameObject.Find(GameObjectName);
        if (go != null && go.animation != null)
        {
            go.animation[AnimationName].speed = Speed;
        }
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        // All three fields are copied, so a copied tree keeps the node's settings.
        return new ModifyAnimationSpeed() { GameObjectName = GameObjectName, AnimationName = AnimationName, Speed = Speed };
    }
}
