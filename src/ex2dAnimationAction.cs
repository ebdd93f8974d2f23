/*
 * Behavior node that plays the named sprite animation, or stops the current one, on the first
 * exSpriteAnimation found on the tree owner or its children. It succeeds in the same update.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class ex2dAnimationAction : BehaviorNode
{
    public string AnimationName;

    public bool PlayAnimation;
    
    public ex2dAnimationAction()
    {

    }

    public ex2dAnimationAction(string anim, bool play)
    {
        AnimationName = anim;
        PlayAnimation = play;
    }
    
    protected override NodeState UpdateInternal()
    {
        // The owner must be a MonoBehaviour. The "as" cast gives null for any other owner.
        var go = BehaviorTree.CurrentTree.Owner as MonoBehaviour;

        if (PlayAnimation)
        {
            go.GetComponentInChildren<exSpriteAnimation>().Play(AnimationName);
        }
        else
        {
            // Stopping does not use AnimationName.
            go.GetComponentInChildren<exSpriteAnimation>().Stop();
        }

        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new ex2dAnimationAction(AnimationName, PlayAnimation);
    }
}
