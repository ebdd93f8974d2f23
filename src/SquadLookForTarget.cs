/*
 * Action that copies its LookForTarget flag onto the owning squad's first unit and succeeds in the
 * same update.
 */
using System;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadLookForTarget : BehaviorNode, IInableBehavior
{
	public bool LookForTarget;
	protected override NodeState UpdateInternal()
	{
		Squad thisSquad = CurrentOwner as Squad;
		
		thisSquad.FirstUnit.LookForTarget = LookForTarget;

		return NodeState.Success;
	}
	public override void Reset()
	{
	}
	protected override BehaviorNode CopyInternal()
	{
		var result = new SquadLookForTarget {LookForTarget = LookForTarget };
		return result;
	}
	

	

		
}
