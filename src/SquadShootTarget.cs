/*
 * Sets ShootParameter on the owning squad's first unit, makes it shoot once per update, and
 * succeeds.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadShootTarget : BehaviorNode , IInableBehavior
{
	public int ShootParameter;
	
	protected override NodeState UpdateInternal()
	{
		Squad thisSquad = CurrentOwner as Squad;

		List<object> outObject = BehaviorTree.CurrentTree.GetOutObject(Guid);
		if (outObject != null)
		{
			// The foreach unboxes each out object to Vector3, so an entry of any other type throws
			// InvalidCastException.
			foreach (Vector3 o in outObject)
			{
			}
		}

		thisSquad.FirstUnit.ShootParameter = ShootParameter;

		thisSquad.FirstUnit.Shoot();

		return NodeState.Success;
	}
	public override void Reset()
	{
	}
	
	protected override BehaviorNode CopyInternal()
	{
		return new SquadShootTarget {ShootParameter = ShootParameter};
	}
}
