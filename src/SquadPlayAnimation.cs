/*
 * Plays an animation on the owning squad's first unit, looking for an Animation component in its
 * children first and then on the object itself. An empty AnimationName plays the component's
 * default clip. If no component is found, nothing plays, and the node succeeds either way.
 */
using System;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadPlayAnimation : BehaviorNode
{
	public string AnimationName;

	protected override NodeState UpdateInternal()
	{
		Squad thisSquad = CurrentOwner as Squad;

		Animation myAnim = thisSquad.FirstUnit.GameObject.GetComponentInChildren<Animation>();
		if (myAnim == null)
		{
			myAnim = thisSquad.FirstUnit.GameObject.GetComponent<Animation>();
		}

		if (myAnim != null)
		{
			if (string.IsNullOrEmpty(AnimationName))
			{
				myAnim.Play();
			}
			else
			{
				myAnim.Play(AnimationName);
			}
		}
			

		return NodeState.Success;
	}
	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		return new SquadPlayAnimation {AnimationName = AnimationName };
	}
}
