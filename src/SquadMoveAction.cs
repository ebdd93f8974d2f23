/*
 * Moves the owning squad to a named spawn point plus an XZ offset, and then waits for the move to
 * end. When the owner is not a squad, every player squad is moved instead. The first update
 * resolves the destination, issues the move orders and returns Running. Later updates return
 * Running while any squad still has a non-zero CurrentlyMoving. Reset clears the flag, so the next
 * update issues the orders again.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadMoveAction : BehaviorNode
{
	public string DestinationStr;
	public Vector2 Offset;
	public float RandomCircleDistance;

	private Vector3 m_destination;
	private bool m_isInitialized;

	public SquadMoveAction()
	{
		
	}

	public SquadMoveAction(string destination, Vector2 offset = new Vector2(), int randomCircleDistance = 0)
	{
		DestinationStr = destination;
		Offset = offset;
		RandomCircleDistance = randomCircleDistance;
	}


	
	public override Vector2 EditorSize
	{
		get
		{
			return new Vector2(200,100);
		}
	}
	protected override NodeState UpdateInternal()
	{
		List<Squad> squads = new List<Squad>();
		Squad thisSquad = CurrentOwner as Squad;
		if (thisSquad != null) {
			squads.Add (thisSquad);
		} else {
			squads = SoldiersManager.Instance.GetSquads (TeamInformations.TeamPlayer);
		}

		if (m_isInitialized == false)
		{
			var destinationTransform = GameplayHelper.GetSpawnPoint(DestinationStr);
			if (destinationTransform == null)
			{
				// A missing spawn point leaves m_isInitialized false, so every later update
				// retries the lookup.
				return NodeState.Fail;
			}
			// Offset.y feeds the world Z axis: an offset of (2, 3) moves the target 2 along X and
			// 3 along Z, and keeps the spawn point's height.
			m_destination = destinationTransform.position + new Vector3(Offset.x, 0, Offset.y);

			foreach (var squad in squads) {
				squad.ForceDontUsePathfinding = true;
				SoldiersManager.Instance.MoveSquadCurrentFormation (squad, m_destination, RandomCircleDistance);
			}
			m_isInitialized = true;

			return NodeState.Running;
		}

		foreach (var squad in squads) {
			if (squad.CurrentlyMoving != 0) {
				return NodeState.Running;
			} 
		}

		return NodeState.Success;

	}
	public override void Reset()
	{
		m_isInitialized = false;
	}

	protected override BehaviorNode CopyInternal()
	{
		return new SquadMoveAction {DestinationStr = DestinationStr, Offset = Offset, RandomCircleDistance = RandomCircleDistance};
	}

}
