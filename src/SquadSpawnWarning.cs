/*
 * Spawns a pooled CrossRed prefab 0.1 above the center of mass of the owning squad's TargetSquad,
 * rotated 90 degrees about X. It then starts the prefab's default sprite animation, scales it by 3
 * and succeeds. The owner must have a TargetSquad.
 */
using System;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadSpawnWarning : BehaviorNode
{
	protected override NodeState UpdateInternal()
	{
		Squad thisSquad = CurrentOwner as Squad;

		GameObject warningCross = PoolManager.Spawn(Resources.Load("CrossRed") as GameObject, thisSquad.TargetSquad.CenterOfMass + new Vector3(0,0.1f,0), Quaternion.Euler(90f,0,0));

		warningCross.GetComponent<exSpriteAnimation>().PlayDefault();
		warningCross.GetComponent<exSpriteAnimation>().playAutomatically = true;
		warningCross.transform.localScale = new Vector3(3,3,3);
		return NodeState.Success;
	}
	public override void Reset()
	{
	}
	protected override BehaviorNode CopyInternal()
	{
		return new SquadSpawnWarning ();
	}
}
