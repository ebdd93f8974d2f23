/*
 * Condition that asks the owning squad's first unit to pick a target, and succeeds only if that
 * unit ends up with one. An existing TargetSquad limits the search to that squad. Otherwise all
 * player squads are searched, and the found target's squad becomes the new TargetSquad.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadIsTargetInRange : BehaviorNode, IOutableBehavior
{
	string m_nodeDestinationGuid;

	protected override NodeState UpdateInternal()
	{
		Squad thisSquad = CurrentOwner as Squad;

		if (thisSquad.TargetSquad != null)
		{
			thisSquad.FirstUnit.FindTarget(new List<Squad> { thisSquad.TargetSquad });
		}
		else
		{
			List<Squad> squadsPlayer = SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer);
			thisSquad.FirstUnit.FindTarget(squadsPlayer);
			if (thisSquad.FirstUnit.Target != null)
			{
				thisSquad.TargetSquad = thisSquad.FirstUnit.Target.Squad;
			}
		}
		

		// The result depends only on FirstUnit.Target, so keeping a TargetSquad does not by itself
		// make this node succeed.
		return (thisSquad.FirstUnit.Target != null ? NodeState.Success : NodeState.Fail);
	}


	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		var result = new SquadIsTargetInRange();
		return result;
	}
	
	[Browsable(false)]
	public string NodeDestinationGuid
	{
		get { return m_nodeDestinationGuid; }
		set { m_nodeDestinationGuid = value; }
	}
	
}
