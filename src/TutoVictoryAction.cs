/*
 * Calls ClassicGameplay.SetTutoVictory and succeeds in the same update. In the editor the node
 * uses the colour (0.7, 1, 0), the same as the login and victory nodes.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Micro;
using Soldiers;
using AssemblyCSharp;

[Serializable]
[CategorizeClass("Tuto")]
public class TutoVictoryAction : BehaviorNode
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
        ClassicGameplay.Instance.SetTutoVictory();
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        TutoVictoryAction node = new TutoVictoryAction();
        return node;
    }

}
