/*
 * Plays a named animation on the SpriteAnimable under HandTutoUI. It starts the animation right
 * away, or through ForceNextAnim when FinishCycle is set. Good and Good_2 also play the hand-done
 * jingle. It fails only if the hand object is missing.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Micro;
using AssemblyCSharp;
using Soldiers;

[Serializable]
[CategorizeClass("Tuto")]
public class PlayHandAnimation : BehaviorNode
{
    public string AnimationName;
    /// <summary>
    /// Chooses between ForceNextAnim and PlayAnimation; clones keep this choice along with
    /// AnimationName.
    /// </summary>
    public bool FinishCycle;

    protected override NodeState UpdateInternal()
    {
        GameObject hand = GameObject.Find("HandTutoUI");
        if (hand == null)
        {
            return NodeState.Fail;
        }
        if(FinishCycle)
        {
            hand.GetComponentInChildren<SpriteAnimable>().ForceNextAnim(AnimationName);
        }
        else
        {
            hand.GetComponentInChildren<SpriteAnimable>().PlayAnimation(AnimationName);
        }
        // Unlike the move node, Victory plays no jingle here; only these two names do.
        if (AnimationName == "Good")
        {
            AudioController.Play("Mus_Jingle_Tuto_Hand_Done");
        }
        else if (AnimationName == "Good_2")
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
        return new PlayHandAnimation() { AnimationName = AnimationName, FinishCycle= FinishCycle};
    }
}
