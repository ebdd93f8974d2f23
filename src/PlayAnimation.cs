/*
 * Behaviour-tree node that plays an animation on the first Animation found on a named object or
 * its children. It succeeds even when the object or the component is missing.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class PlayAnimation : BehaviorNode
{
    public string GameObjectName;
    public string AnimationName;

    protected override NodeState UpdateInternal()
    {
        GameObject go = GameObject.Find(GameObjectName);
        Animation anim = go != null ? go.GetComponentInChildren<Animation>() : null;
        if (anim != null)
        {
            // With no clip name, the Animation's default clip is played.
            if (string.IsNullOrEmpty(AnimationName))
            {
                anim.Play();
            }
            else
            {
                anim.Play(AnimationName);
            }
        }
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new PlayAnimation() { GameObjectName = GameObjectName, AnimationName = AnimationName };
    }
}
