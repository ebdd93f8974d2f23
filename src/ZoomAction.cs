/*
 * Behavior node that changes the camera size through the UI singleton in a single update and
 * always succeeds. Option chooses between setting Value at once and fading toward it, and copies
 * keep both settings.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
[CategorizeClass("Micro/Camera")]
public class ZoomAction : BehaviorNode
{
    public ZoomActionOption Option;
    public float Value;

    public ZoomAction()
    {
    }

    public ZoomAction(float value, ZoomActionOption option)
    {
        Value = value;
        Option = option;
    }

    [XmlIgnore]
    public override Color Color
    {
        get { return Color.cyan; }
    }

    protected override NodeState UpdateInternal()
    {
        // Any option other than Set goes to the fading call, and among the declared values only
        // Fade does.
        if (Option == ZoomActionOption.Set)
        {
            UI.Instance.SetCamSize(Value);
        }
        else
        {
            UI.Instance.FadeCamSize(Value);
        }

        // Success is returned right after the call, so this node does not wait for a fade to
        // finish.
        return NodeState.Success;
    }
    
    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        var node = new ZoomAction(Value, Option);       

        return node;
    }

    public enum ZoomActionOption
    {
        Set,
        Fade,
    }
}
