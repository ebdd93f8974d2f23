/*
 * Copies the node's enable value into PointPrisonnerEnable on the TutorialHandManager found under
 * HandTutoUI. It fails when the hand object is missing and otherwise succeeds at once.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Micro;
using AssemblyCSharp;
using Soldiers;

[Serializable]
[CategorizeClass("Tuto")]
public class PointPrisonnerEnable : BehaviorNode
{
    /// <summary>
    /// Defaults to false, so a node left unset turns the flag off.
    /// </summary>
    public bool enable = false;

    /// <summary>
    /// Fixed editor size of this node, 280 by 60.
    /// </summary>
    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(280, 60);
        }
    }
    protected override NodeState UpdateInternal()
    {
        GameObject hand = GameObject.Find("HandTutoUI");
        if (hand == null)
        {
            return NodeState.Fail;
        }
        hand.GetComponentInChildren<TutorialHandManager>().PointPrisonnerEnable=enable;
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        return new PointPrisonnerEnable() { enable = enable};
    }
}
