/*
 * Action node that starts a parallel sequence in the current tree, beginning at the node whose
 * guid is stored, and passes along the current owner. It reports Success straight away without
 * waiting for that sequence.
 */
using System;
using System.ComponentModel;
using Logger = DebugLogger.Logger;

[Serializable]
[CategorizeClass("Common")]
public class PlayParalleleBehaviorNode : BehaviorNode, IOutableBehavior
{
    #region IBehavior implemenation
    string m_nodeDestinationGuid;

    /// <summary>
    /// Hidden from property-grid editors, so the guid is set by linking nodes rather than by typing
    /// it.
    /// </summary>
    [BrowsableAttribute(false)]
    public string NodeDestinationGuid
    {
        get { return m_nodeDestinationGuid; }
        set { m_nodeDestinationGuid = value; }
    }

    public float Frequency;

    #endregion

    protected override NodeState UpdateInternal()
    {
        float frequency = Frequency;
        // A Frequency of about zero means "inherit": with Frequency 0 and a tree frequency of 0.5,
        // the sequence runs at 0.5.
        if(Math.Abs(frequency) < 0.001f)
        {
            frequency = BehaviorTree.CurrentTree.Frequency;
        }

        BehaviorTree.CurrentTree.PlayParalleleRootSequence(NodeDestinationGuid, frequency, CurrentOwner);
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        PlayParalleleBehaviorNode node = new PlayParalleleBehaviorNode();
        node.NodeDestinationGuid = NodeDestinationGuid;
        node.Frequency = Frequency;

        return node;
    }
}
