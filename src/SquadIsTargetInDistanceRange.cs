/*
 * Behavior-tree condition that succeeds when a target squad is within Distance of the owning
 * squad, and stores that squad as the owner's TargetSquad. When both DistanceName and SquadName
 * are set, the distance and the candidate squad come from the current tree's global variables.
 * Otherwise, every unit of every player squad is checked against the owner's first unit, and the
 * first one in range wins. NodeDestinationGuid is not carried over by Copy.
 */
using System;
using System.ComponentModel;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadIsTargetInDistanceRange : BehaviorNode, IOutableBehavior
{
	public string DistanceName;
	public string SquadName;
	public float Distance;
	
	public override Vector2 EditorSize
	{
		get
		{
			return new Vector2(250,80);
		}
	}
	
	string m_nodeDestinationGuid;

	protected override NodeState UpdateInternal()
	{
		Squad thisSquad = CurrentOwner as Squad;
		var squadsPlayer = SoldiersManager.Instance.GetSquads( TeamInformations.TeamPlayer );

		// Determine si cela fais partie d'une range donnee en distance ou directe aux squads du player
		if (!string.IsNullOrEmpty(DistanceName) && !string.IsNullOrEmpty(SquadName))
		{
			float distanceVect = (float)BehaviorTree.CurrentTree.GetGlobalVar(DistanceName);
			Squad squadToAttack =  BehaviorTree.CurrentTree.GetGlobalVar(SquadName) as Squad;
			
			// The global value is compared with Distance squared, so it must already be a squared
			// distance: with Distance 5, a stored 24 succeeds and 25 fails.
			if (distanceVect < Distance * Distance && squadToAttack != null)
			{
				thisSquad.TargetSquad = squadToAttack;
				return NodeState.Success;
			}
		}
		else
		{
			foreach (Squad squad in squadsPlayer)
			{
				foreach(Unit unit in squad.Units)
				{
					Vector3 direction = unit.Position - thisSquad.FirstUnit.Position;
					if (direction.sqrMagnitude < Distance * Distance)
					{
						thisSquad.TargetSquad = squad;
						return NodeState.Success;
					}
				}
			}
		}
		

		return NodeState.Fail;
	}


	public override void Reset()
	{

	}

	protected override BehaviorNode CopyInternal()
	{
		return new SquadIsTargetInDistanceRange {DistanceName=DistanceName, SquadName=SquadName, Distance = Distance };
	}
	
	[Browsable(false)]
	public string NodeDestinationGuid
	{
		get { return m_nodeDestinationGuid; }
		set { m_nodeDestinationGuid = value; }
	}
		
}
