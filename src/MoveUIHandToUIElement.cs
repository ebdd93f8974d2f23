/*
 * Sends the tutorial hand to a fixed screen position. After finding HandTutoUI and its
 * TutorialHandManager, it passes ScreenPosition to PointScreenPosition. It fails when either one
 * is missing and otherwise succeeds in the same update.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Micro;
using AssemblyCSharp;
using Soldiers;

[Serializable]
[CategorizeClass("Tuto")]
public class MoveUIHandToUIElement : BehaviorNode
{
    /// <summary>
    /// Vector3 is a value type, so each clone made by CopyInternal holds its own copy of this
    /// position.
    /// </summary>
    public Vector3 ScreenPosition;

    protected override NodeState UpdateInternal()
    {
        GameObject hand = GameObject.Find("HandTutoUI");
        if (hand == null)
        {
            return NodeState.Fail;
        }
        TutorialHandManager tutorialHand = hand.GetComponent<TutorialHandManager>();
        if (tutorialHand == null)
        {
            return NodeState.Fail;
        }
        tutorialHand.PointScreenPosition(ScreenPosition);
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        return new MoveUIHandToUIElement() { ScreenPosition = ScreenPosition};
    }
}
