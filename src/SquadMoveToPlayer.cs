/*
 * Each update reads the position of the player squad's first unit. If the owner's first unit is
 * within DistanceContinueMove of it, the node succeeds. Otherwise the node orders a move in the
 * last formation, and returns Running only when IsBlockingAction is set.
 */
using System;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadMoveToPlayer : BehaviorNode
{
	public float DistanceContinueMove;
	public bool IsBlockingAction;
	private Vector3 m_destination;

	protected override NodeState UpdateInternal()
	{
		Squad thisSquad = CurrentOwner as Squad;
		
		m_destination = SoldiersManager.Instance.GetSquad( TeamInformations.TeamPlayer ).FirstUnit.Position;
		Vector3 direction = m_destination - thisSquad.FirstUnit.Position;
		if (direction.sqrMagnitude < DistanceContinueMove*DistanceContinueMove)
		{
			return NodeState.Success;
		}
		direction.Normalize();
		

		// The target lies DistanceContinueMove beyond the player along the approach line: a player
		// 20 units away with a value of 5 gives a point 25 units away.
		SoldiersManager.Instance.MoveSquadLastFormation(thisSquad, m_destination + direction*DistanceContinueMove);


		if (IsBlockingAction == false)
		{
			return NodeState.Success;
		}
		return NodeState.Running;
	}

	protected override BehaviorNode CopyInternal()
	{
		var result = new SquadMoveToPlayer {DistanceContinueMove = DistanceContinueMove , IsBlockingAction = IsBlockingAction};
		return result;
	}
}
