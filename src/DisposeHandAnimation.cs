/*
 * Finds the scene object named HandTutoUI and tells the SpriteAnimable on it or under it to
 * dispose of its current animation. It fails only when that object is absent and otherwise
 * succeeds in a single update.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Micro;
using AssemblyCSharp;
using Soldiers;

[Serializable]
[CategorizeClass("Tuto")]
public class DisposeHandAnimation : BehaviorNode
{
    protected override NodeState UpdateInternal()
    {
        GameObject hand = GameObject.Find("HandTutoUI");
        if (hand == null)
        {
            return NodeState.Fail;
        }
        hand.GetComponentInChildren<SpriteAnimable>().DisposeCurrentAnimation();
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        DisposeHandAnimation node = new DisposeHandAnimation();
        return node;
    }
}
