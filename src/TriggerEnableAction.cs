/*
 * Sets TriggerBehavior.Enabled to Enable on every direct child of the Triggers object whose name
 * equals ColliderName. A missing Triggers object is logged as an error but still returns Success,
 * as does a name that matches no child.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Micro;
using AssemblyCSharp;
using Soldiers;

[Serializable]
[CategorizeClass("Micro")]
public class TriggerEnableAction : BehaviorNode
{
    public string ColliderName;
    public bool Enable;


    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(290, 60);
        }
    }

    /// <summary>
    /// XmlIgnore keeps this fixed colour out of the serialized node data.
    /// </summary>
    [XmlIgnore]
    public override Color Color
    {
        get
        {
            return Color.blue;
        }
    }

    protected override NodeState UpdateInternal()
    {
        GameObject triggers = GameObject.Find("Triggers");
        if (triggers == null)
        {
            DebugLogger.Logger.LogError("Triggers == null", LogLevel.Error, "NONE");
            return NodeState.Success;
        }

        // Only direct children are checked, and every child with a matching name is set, not just
        // the first.
        for (int i = 0; i < triggers.transform.childCount; i++)
        {
            Transform trigger = triggers.transform.GetChild(i);
            if (trigger.name == ColliderName)
            {
                trigger.GetComponent<TriggerBehavior>().Enabled = Enable;
            }
        }

        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        return new TriggerEnableAction() { ColliderName = ColliderName, Enable = Enable };
    }
}
