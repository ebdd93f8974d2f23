/*
 * Moves the owning squad, in its last formation, to the object named by its first unit's
 * AreaToDefend. The name is looked up first as a spawn point and then as any scene GameObject. The
 * first update succeeds at once if the unit is already within 0.1 of that object; otherwise it
 * issues the move and returns Running. Later updates run until CurrentlyMoving reaches zero.
 */
using System;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadMoveToAreaAction : BehaviorNode
{
	private Vector3 m_destination;
	private bool m_isInitialized;
	private Transform m_destinationGo;

	protected override NodeState UpdateInternal()
	{
		Squad thisSquad = CurrentOwner as Squad;

		if (m_isInitialized == false)
		{
			// The resolved transform is cached and survives Reset, so a later run reuses it
			// without looking up the name again.
			if (m_destinationGo == null)
			{
				m_destinationGo = GameplayHelper.GetSpawnPoint(thisSquad.FirstUnit.AreaToDefend);

				if (m_destinationGo == null)
				{
					GameObject destination = GameObject.Find(thisSquad.FirstUnit.AreaToDefend);
					if (destination != null)
					{
						m_destinationGo = destination.transform;
					}
					else
					{
						return NodeState.Fail;					
					}
				}
			}
			m_isInitialized = true;

			m_destination = m_destinationGo.position;
			if (Vector3.Distance(thisSquad.FirstUnit.Position, m_destination) <= 0.1f)
			{
				GenericUnit unit = thisSquad.FirstUnit as GenericUnit;
				if (unit != null)
				{
					unit.StopAllLoopingSounds();					
				}

				return NodeState.Success;
			}

			SoldiersManager.Instance.MoveSquadLastFormation(thisSquad, m_destination);
			return NodeState.Running;
		}

		return (thisSquad.CurrentlyMoving == 0 ? NodeState.Success  : NodeState.Running);


	}
	public override void Reset()
	{
		m_isInitialized = false;
	}

	protected override BehaviorNode CopyInternal()
	{
		var result = new SquadMoveToAreaAction();
		return result;
	}

}
