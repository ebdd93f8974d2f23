/*
 * Terminal node with a red editor color and a fixed type name. Its update does nothing except
 * return Success, and it carries no settings, so a copy is a fresh instance.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;


[Serializable]
[CategorizeClass("Common")]
public class StopBehaviorTree : BehaviorNode
{
    [XmlIgnore]
    public override Color Color
    {
        get
        {
            return Color.red;
        }
    }

    public override string TypeName
    {
        get
        {
            return "StopBehaviorTree";
        }
    }

    protected override NodeState UpdateInternal()
    {
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        var action = new StopBehaviorTree();

        return action;
    }
}
