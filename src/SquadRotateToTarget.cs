/*
 * Returns Success on every update and does not change the squad. Unlike
 * SquadIsTargetInDistanceRange, its Copy keeps NodeDestinationGuid, the IOutableBehavior property.
 */
using System;
using System.ComponentModel;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadRotateToTarget : BehaviorNode  , IOutableBehavior
{
	private bool m_isInitialized;
	string m_nodeDestinationGuid;

	protected override NodeState UpdateInternal()
	{
		Squad thisSquad = CurrentOwner as Squad;

		if (m_isInitialized == false)
		{

			m_isInitialized = true;
		}


		return NodeState.Success; 
	}
	public override void Reset()
	{
		m_isInitialized = false;
	}
	
	protected override BehaviorNode CopyInternal()
	{
		var result = new SquadRotateToTarget { NodeDestinationGuid = NodeDestinationGuid };
		return result;
	}
	

	[Browsable(false)]
	public string NodeDestinationGuid
	{
		get { return m_nodeDestinationGuid; }
		set { m_nodeDestinationGuid = value; }
	}
}
