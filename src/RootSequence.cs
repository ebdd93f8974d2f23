/*
 * A sequence with a Name; trees look it up by name to start it, and Copy keeps the name along with
 * copies of the children.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class RootSequence : Sequence, IInableBehavior
{
    public string Name;

    public RootSequence()
    {
    }

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get { return new Vector2(260, 80); }
    }		

    protected override BehaviorNode CopyInternal()
    {
        RootSequence ret = new RootSequence();
        ret.Name = Name;
        foreach (BehaviorNode n in m_children)
        {
            ret.m_children.Add(n.Copy());
        }
        return ret;
    }
}
