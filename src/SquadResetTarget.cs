/*
 * Clears the owning squad's TargetSquad, so SquadIsTargetInRange searches all player squads again,
 * and succeeds.
 */
using System;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadResetTarget : BehaviorNode
{
	protected override NodeState UpdateInternal()
	{
		Squad thisSquad = CurrentOwner as Squad;
		
		thisSquad.TargetSquad = null;

		return NodeState.Success;
	}
	public override void Reset()
	{
	}
	protected override BehaviorNode CopyInternal()
	{
		var result = new SquadResetTarget ();
		return result;
	}

}
