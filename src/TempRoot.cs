/*
 * Runs its child nodes in order, like a sequence that can pause and resume. While it runs, it
 * registers itself as the current tree's TempRoot. A Running child saves its index so the next
 * update resumes there. A failing child, or the end of the list, resets the node and all its
 * children.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;


[Serializable]
[CategorizeClass("Common")]
public class TempRoot : BehaviorNode, IBehaviorNodeParent
{
    /// <summary>
    /// Public so it is the member serialization sees; the Children property returns the same list
    /// but is excluded from XML.
    /// </summary>
    public List<BehaviorNode> m_children;
    private int m_currentChild;

    public TempRoot()
		{
            m_children = new List<BehaviorNode>();
        }

    [XmlIgnore]
		public override Vector2 EditorSize
		{
			get
			{
				return new Vector2(130,60);
			}
		}
		public override Color Color
		{
			get
			{
				return new Color(1f, 0.4f, 0.95f);
			}
		}
		[XmlIgnore]
		public List<BehaviorNode> Children
		{
			get
			{
				return m_children;
			}
		}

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
            BehaviorTree.CurrentTree.TempRoot = this;
            // Example: if A succeeds and B returns Running, index 1 is stored and the next update
            // starts at B without rerunning A.
            for (int i = m_currentChild; i < m_children.Count; i++)
            {
                var result = m_children[i].Update();
                if (result == NodeState.Running)
                {
                    m_currentChild = i;
                    return NodeState.Running;
                }
                if (result == NodeState.Fail)
                {
                    // Reset before returning, so a later run starts again from the first child.
                    Reset();
                    return NodeState.Fail;
                }
            }
			Reset();
			return NodeState.Success;
		}

	    public override void Reset()
	    {
	        // Only clears the registration when it still points to this node, leaving another
	        // TempRoot untouched.
	        if(BehaviorTree.CurrentTree.TempRoot == this)
	            BehaviorTree.CurrentTree.TempRoot = null;

	        foreach (var child in m_children)
	        {
                child.Reset();
	        }
            m_currentChild = 0;
        }
    /// <summary>
    /// Deep copy: each child is copied through its own Copy, so the copies share no child
    /// instances.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        var copy = new TempRoot();
        foreach (var child in m_children)
        {
            copy.m_children.Add(child.Copy());
        }

        return copy;
    }
}
