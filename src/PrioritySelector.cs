/*
 * A composite node that tries its children in order until one succeeds. Each tick starts from the
 * child that was last running, returns Running while that child runs, and returns Success as soon
 * as a child succeeds. If every child from that point on fails, the node fails. Reset resets all
 * children and sends the next tick back to the first child.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Common")]
public class PrioritySelector : BehaviorNode, IBehaviorNodeParent
{
    public PrioritySelector()
    {
        m_children = new List<BehaviorNode>();
    }

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get { return new Vector2(175, 60); }
    }

    public override Color Color
    {
        get
        {
            return new Color(1f, 0.4f, 0.95f);
        }
    }

    [Browsable(false)]
    [HideInInspector]
    public List<BehaviorNode> m_children;

    [XmlIgnore]
    public List<BehaviorNode> Children
    {
        get { return m_children; }
    }

    /// <summary>
    /// Index of the child to start from on the next tick; only Reset sets it back to 0.
    /// </summary>
    private int m_currentChild; 

    public void Add(BehaviorNode node)
    {
        m_children.Add(node);
    }

    internal void AddRange(IEnumerable<BehaviorNode> nodes)
    {
        m_children.AddRange(nodes);
    }

    protected override NodeState UpdateInternal()
    {
        // Given children A that fails and B that is running, the index becomes 1, so the next tick
        // skips A and goes straight to B; an empty list gives Fail.
        for (int i = m_currentChild; i < m_children.Count; i++)
        {
            NodeState ret = m_children[i].Update();

            if (ret == NodeState.Running)
            {
                m_currentChild = i;
                return NodeState.Running;
            }

            if (ret == NodeState.Success)
            {
                return NodeState.Success;
            }
        }
        return NodeState.Fail;
    }

    public override void Reset()
    {
        foreach (BehaviorNode child in m_children)
        {
            child.Reset();
        }
        m_currentChild = 0;
    }

    protected override BehaviorNode CopyInternal()
    {
        PrioritySelector ret = new PrioritySelector();
        foreach (BehaviorNode n in m_children)
        {
            // Children are copied in depth, but the start index is not copied, so a clone begins
            // at child 0.
            ret.m_children.Add(n.Copy());
        }
        return ret;
    }
}
