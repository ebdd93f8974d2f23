/*
 * Asks ClassicGameplay to load the login scene and succeeds at once. In the editor the node uses
 * the colour (0.7, 1, 0), the same as the victory nodes.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Micro;
using Soldiers;
using AssemblyCSharp;

[Serializable]
[CategorizeClass("Tuto")]
public class TutoLoginAction : BehaviorNode
{
    [XmlIgnore]
    public override Color Color
    {
        get
        {
            return new Color(0.7f, 1f, 0f);
        }
    }

    protected override NodeState UpdateInternal()
    {
        ClassicGameplay.Instance.LoadLoginScene();
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        TutoLoginAction node = new TutoLoginAction();
        return node;
    }

}
