/*
 * Writes World into UseWorldTarget on the TutorialHandManager of HandTutoUI. It fails if the hand
 * or its manager is missing and otherwise succeeds in one update.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Micro;
using AssemblyCSharp;
using Soldiers;

[Serializable]
[CategorizeClass("Tuto")]
public class SetHandToWorld : BehaviorNode
{
    public bool World;

    protected override NodeState UpdateInternal()
    {
        GameObject hand = GameObject.Find("HandTutoUI");
        if(hand == null)
        {
            return NodeState.Fail;
        }

        // GetComponent looks only on the hand object itself, not on its children.
        TutorialHandManager tutoHand = hand.GetComponent<TutorialHandManager>();
        if(tutoHand == null)
        {
            return NodeState.Fail;
        }
        tutoHand.UseWorldTarget = World;

        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SetHandToWorld() { World = World };
    }
}
