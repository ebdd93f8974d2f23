/*
 * Action node that finds a GameObject by name and enables every UITweener on its direct children
 * whose tweenGroup equals TweenGroup. It always reports Success.
 */
using System;
using UnityEngine;
using Logger = DebugLogger.Logger;

[Serializable]
[CategorizeClass("Common")]
public class PlayTween : BehaviorNode
{
    public int TweenGroup;
    public string GameObjectName;

    public PlayTween()
    {
    }

    public PlayTween(string gameObjectName, int tweenGroup)
    {
        this.GameObjectName = gameObjectName;
        this.TweenGroup = tweenGroup;
    }

    public override string TypeName
    {
        get
        {
            return "PlayTween";
        }
    }

    protected override NodeState UpdateInternal()
    {
        GameObject go = GameObject.Find(GameObjectName);

        // A missing object still counts as Success, so the tree carries on instead of stalling.
        if (go == null)
        {
            return NodeState.Success;
        }

        // Only direct children are searched. Tweeners on the named object itself or on deeper
        // descendants are left untouched.
        for (int i = 0; i < go.transform.childCount; ++i)
        {
            Transform child = go.transform.GetChild(i);
            UITweener[] tweeners = child.GetComponents<UITweener>();
            foreach (UITweener tween in tweeners)
            {
                if (tween.tweenGroup == TweenGroup)
                {
                    // Tweeners in other groups keep whatever enabled state they already had.
                    tween.enabled = true;
                }
            }
        }

        return NodeState.Success;
    }

    public override void Reset()
    {

    }

    protected override BehaviorNode CopyInternal()
    {
        // The copy goes through the two-argument constructor, so both settings carry over.
        PlayTween playTween = new PlayTween(this.GameObjectName, this.TweenGroup);
        return playTween;
    }
}
