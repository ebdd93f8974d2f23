/*
 * Freezes the tutorial hand where its current animation has put it. It evaluates the X and Y
 * curves of the SpriteRoot part at the animation's current progress and stops pointing at any
 * object. It then adds that offset to the hand's local position and switches to Idle. It fails
 * only if HandTutoUI is missing.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Micro;
using AssemblyCSharp;
using Soldiers;

[Serializable]
[CategorizeClass("Tuto")]
public class StopHandAnimation : BehaviorNode
{

    protected override NodeState UpdateInternal()
    {
        GameObject hand = GameObject.Find("HandTutoUI");
        if (hand == null)
        {
            return NodeState.Fail;
        }
        TutorialHandManager tutorialHand = hand.GetComponentInChildren<TutorialHandManager>();
        SpriteAnimable spriteAnimable = hand.GetComponentInChildren<SpriteAnimable>() as SpriteAnimable;
        GameObject spriteRoot=GameObject.Find("SpriteRoot");
        SpritePartAnimable part = spriteAnimable.GetCurrentAnimation().GetAnimablePart(spriteRoot);
        // Progress is the timer divided by AnimDuration; for example, 0.5 s into a 2 s animation
        // evaluates both curves at 0.25.
        float xAnim = part.GetCurveEvaluation(spriteAnimable.GetCurrentTimer()/ spriteAnimable.GetCurrentAnimation().AnimDuration, part.CurveX, 1);
        float yAnim = part.GetCurveEvaluation(spriteAnimable.GetCurrentTimer()/ spriteAnimable.GetCurrentAnimation().AnimDuration, part.CurveY, 1);
        tutorialHand.ObjectToPoint = null;
        // The offset is applied after the animation is replaced, so the hand keeps the visual
        // position the curves had given it.
        hand.transform.localPosition+=new Vector3(xAnim, yAnim, 0);
        spriteAnimable.PlayAnimation("Idle");

        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        StopHandAnimation node = new StopHandAnimation();
        return node;
    }
}
