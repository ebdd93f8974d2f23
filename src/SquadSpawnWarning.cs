using System;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadSpawnWarning : BehaviorNode
{
	protected override NodeState UpdateInternal()
	{
		Squad thisSquad = CurrentOwner as Squad;

		GameObject obj = (GameObject) PoolManager.Spawn(Resources.Load("CrossRed") as GameObject, thisSquad.TargetSquad.CenterOfMass + new Vector3(0,0.1f,0), Quaternion.Euler(90f,0,0));

		obj.GetComponent<exSpriteAnimation>().PlayDefault();
		obj.GetComponent<exSpriteAnimation>().playAutomatically = true;
		obj.transform.localScale = new Vector3(3,3,3);
		return NodeState.Success;
	}
	public override void Reset()
	{
	}
	protected override BehaviorNode CopyInternal()
	{
		var result = new SquadSpawnWarning ();
		return result;
	}
}
