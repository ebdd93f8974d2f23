/*
 * Calls ShowWarning on the owning squad's first unit and succeeds in the same update; the owner
 * must be a Squad that has a first unit.
 */
using System;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadShowWarning : BehaviorNode
{
	protected override NodeState UpdateInternal()
	{
		Squad thisSquad = CurrentOwner as Squad;

		thisSquad.FirstUnit.ShowWarning();

		return NodeState.Success;
	}
	public override void Reset()
	{
	}
	protected override BehaviorNode CopyInternal()
	{
		var result = new SquadShowWarning ();
		return result;
	}

}
