/*
 * Runs a named Sequence from the current behavior tree as a child step. The lookup happens once,
 * on the first update, and the result is cached. ReturnSequenceValue chooses between passing on
 * the sequence's own state and always reporting Success.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Common")]
public class StartSubSequence : BehaviorNode
{
	public string SequenceName;
	public bool ReturnSequenceValue;
	private bool m_initialise;
	private Sequence m_sequence;

	protected override NodeState UpdateInternal()
	{
		if (!m_initialise)
		{
			// Marked before the lookup, so a failed lookup is not retried on later updates.
			m_initialise = true;
			m_sequence = BehaviorTree.CurrentTree.FindSequence(SequenceName);
			if (m_sequence == null)
				return NodeState.Fail;
		}
		var result = m_sequence.Update();
		// With ReturnSequenceValue false, a Running or failing sequence still reports Success to
		// the parent.
		return ReturnSequenceValue == true ? result : NodeState.Success;
	}


    /// <summary>
    /// Only the name and flag are copied; the copy finds the sequence on its own first update.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        var action = new StartSubSequence
        {
            SequenceName = SequenceName,
            ReturnSequenceValue = ReturnSequenceValue
        };
        return action;
    }

}
