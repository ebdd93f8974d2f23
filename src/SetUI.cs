/*
 * Shows or hides the top-left and top-right UI anchors together, based on Enable, and always
 * returns Success.
 */
using UnityEngine;
using System;


[Serializable]
[CategorizeClass(  "Micro")]
public class SetUI : BehaviorNode
{
    public bool Enable;
    bool NextFrameValidation    = false;
    public SetUI()
    {
    }

    /// <summary>
    /// Lets code build the node with the flag already set; CopyInternal uses this constructor.
    /// </summary>
    public SetUI(bool enable)
    {
        Enable = enable;
    }

    protected override NodeState UpdateInternal()
    {
        UI.Instance.AnchorTopLeft.SetActive(Enable);
        UI.Instance.AnchorTopRight.SetActive(Enable);
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        var action = new SetUI(Enable);
        return action;
    }
}
