/*
 * Holds copies of the given nodes. Each update wraps them in a new Sequence, adds it to
 * SpawnAction.LastCreatedSquad with 0.2 as the second argument, and succeeds. Every Sequence built
 * this way shares the same stored node instances, which Reset resets.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadOrderAction : BehaviorNode
{
	private readonly List<BehaviorNode> m_behaviorNodes;


	public SquadOrderAction(params BehaviorNode[] nodes)
	{
		m_behaviorNodes = new List<BehaviorNode>();
		foreach (BehaviorNode node in nodes)
		{
			m_behaviorNodes.Add(node.Copy());
		}
	}

	protected override NodeState UpdateInternal()
	{
		Sequence mySeq = new Sequence();
		mySeq.AddRange( m_behaviorNodes );
		SpawnAction.LastCreatedSquad.AddBehaviorNode(mySeq , 0.2f);


		return NodeState.Success;
	}

	public override void Reset()
	{
		foreach (BehaviorNode behaviorNode in m_behaviorNodes)
		{
			behaviorNode.Reset();
		}
	}

	protected override BehaviorNode CopyInternal()
	{
		var result = new SquadOrderAction(m_behaviorNodes.ToArray());
		return result;
	}
}
