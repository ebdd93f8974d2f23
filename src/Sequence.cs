/*
 * Runs its children in order within one update until one returns Running or Fail. Running resumes
 * from that child on the next update. Fail resets every child and the index. Success comes once
 * all the children have succeeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

[Serializable]
[CategorizeClass("Common")]
public class Sequence : BehaviorNode, IBehaviorNodeParent
{
    [Browsable(false)]
    [HideInInspector]
    public List<BehaviorNode> m_children;

    /// <summary>
    /// Index of the child to resume from; it stays at 0 until a child returns Running.
    /// </summary>
    private int m_currentChild;

    public Sequence()
    {
        m_children = new List<BehaviorNode>();
    }

    internal void AddRange(IEnumerable<BehaviorNode> nodes)
    {
        m_children.AddRange(nodes);
    }

    protected override NodeState UpdateInternal()
    {
        for (int i = m_currentChild; i < m_children.Count; i++)
        {
            NodeState ret = m_children[i].Update();

            if (ret == NodeState.Running)
            {
                m_currentChild = i;
                return NodeState.Running;
            }

            if (ret == NodeState.Fail)
            {
                // Resetting on failure makes the next update start again from the first child.
                Reset();
                return NodeState.Fail;
            }
        }
        // Parking the index at Count makes later updates return Success without ticking any child
        // until Reset; with 3 children, the index stays at 3.
        m_currentChild = m_children.Count;
        return NodeState.Success;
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
        Sequence ret = new Sequence();
        // Children are deep-copied, and the copy starts at child 0 whatever this sequence's
        // progress is.
        foreach (BehaviorNode n in m_children)
        {
            ret.m_children.Add(n.Copy());
        }
        return ret;
    }
}
