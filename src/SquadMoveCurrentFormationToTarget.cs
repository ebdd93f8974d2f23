/*
 * Sends the owning squad, in its current formation, toward the player squad's first unit, as
 * sampled on the first update after construction or Reset. Once the squad stops moving, the node
 * succeeds. While the squad moves, the node returns Running only if IsBlockingAction is set.
 */
using System;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadMoveCurrentFormationToTarget : BehaviorNode
{
	private bool m_isInitialized;
	private Vector3 m_destination;
	public bool IsBlockingAction;

	protected override NodeState UpdateInternal()
	{
		Squad thisSquad = CurrentOwner as Squad;

		Vector3 direction;
		if (!m_isInitialized)
		{
			m_destination = SoldiersManager.Instance.GetSquad( TeamInformations.TeamPlayer ).FirstUnit.Position ;
			direction = m_destination - thisSquad.CenterOfMass;			

			foreach (Unit unit in thisSquad.Units)
			{
				unit.ChangeUnitMonoBehaviorUpdatePosition( false );
			}
			// Adding the normalized approach direction aims one unit past the player's position: a
			// player 10 units away along X gives a target 11 units away.
			SoldiersManager.Instance.MoveSquadCurrentFormation(thisSquad, m_destination + direction.normalized, -1f);

			m_isInitialized = true;
		}	
		else
		{
			direction = m_destination - thisSquad.CenterOfMass;
		}

		if (thisSquad.IsMoving() == false)
		{
			return NodeState.Success;
		}
		direction.Normalize();

		if (IsBlockingAction == false)
		{
			return NodeState.Success;
		}
		return NodeState.Running;
	}

	public override void Reset()
	{
		m_isInitialized = false;
	}

	protected override BehaviorNode CopyInternal()
	{
		var result = new SquadMoveCurrentFormationToTarget {IsBlockingAction = IsBlockingAction};
		return result;
	}

}
