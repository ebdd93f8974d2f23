/*
 * Points the tutorial hand at a scene object. It looks up HandTutoUI and its TutorialHandManager,
 * gives the manager the object found by GameObjectName and, when one is set, the animation to play
 * after the move. Some reach animations also play the hand-done jingle. The node fails if the hand
 * or its manager is missing and otherwise succeeds at once.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Micro;
using AssemblyCSharp;
using Soldiers;

[Serializable]
[CategorizeClass("Tuto")]
public class MoveUIHand : BehaviorNode
{
    /// <summary>
    /// Passed to GameObject.Find; when no object has this name, ObjectToPoint is set to null.
    /// </summary>
    public string GameObjectName;
    public string AnimOnReach;

    protected override NodeState UpdateInternal()
    {
        GameObject hand = GameObject.Find("HandTutoUI");
        if(hand == null)
        {
            return NodeState.Fail;
        }
        TutorialHandManager tutorialHand = hand.GetComponent<TutorialHandManager>();
        if(tutorialHand == null)
        {
            return NodeState.Fail;
        }
        GameObject go = GameObject.Find(GameObjectName);
        tutorialHand.ObjectToPoint = go;
        // A null or empty AnimOnReach leaves whatever AnimAfterMove the manager already holds.
        if(!String.IsNullOrEmpty(AnimOnReach))
        {
            tutorialHand.AnimAfterMove = AnimOnReach;
        }
        // Victory, Good and Good_2 all play the same jingle; any other value plays none.
        if (AnimOnReach == "Victory")
        {
            AudioController.Play("Mus_Jingle_Tuto_Hand_Done");
        }
        else if (AnimOnReach == "Good")
        {
            AudioController.Play("Mus_Jingle_Tuto_Hand_Done");
        }
        else if (AnimOnReach == "Good_2")
        {
            AudioController.Play("Mus_Jingle_Tuto_Hand_Done");
        }
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        return new MoveUIHand() { GameObjectName = GameObjectName, AnimOnReach = AnimOnReach};
    }
}
