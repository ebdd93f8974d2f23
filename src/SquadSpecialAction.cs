/*
 * Behavior-tree leaf that, on its first update after a reset, has the squad's first unit fire a
 * named special shot if it is a MercenaryTerminatorDefense, then returns Success or, when
 * blocking, Running.
 */
using System;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadSpecialAction : BehaviorNode, IInableBehavior
{
	public string SpecialActionName;
	public bool IsBlockingAction;
	private HeliPigment m_helicopter;
	private bool m_initialized;

	protected override NodeState UpdateInternal()
	{
		if (m_initialized == false)
		{
			return Initialize();
		}

		if (m_helicopter == null || m_helicopter.SpecialActionDone)
		{
			return NodeState.Success;
		}

		if (IsBlockingAction == false)
		{
			return NodeState.Success;
		}
		return NodeState.Running;
	}

	private NodeState Initialize()
	{
		// Set before firing so the shot triggers once per run; Reset clears it to allow another.
		m_initialized = true;

		Squad thisSquad = CurrentOwner as Squad;

		
		MercenaryTerminatorDefense mercenary = thisSquad.FirstUnit as MercenaryTerminatorDefense;
		if (mercenary != null)
		{
			// Any other name triggers no shot.
			if (SpecialActionName == "ShootCircle")
			{
				mercenary.SpecialShootCircle();
			}
			else if (SpecialActionName == "ShootGatling")
			{
				mercenary.SpecialShootClassic();
			}
		}

		
		if (IsBlockingAction == false)
		{
			return NodeState.Success;
		}
		return NodeState.Running;
	}

	public override void Reset()
	{
		m_initialized = false;
	}

	protected override BehaviorNode CopyInternal()
	{
		// Copies only the configured fields, so the copy starts uninitialized.
		return new SquadSpecialAction {SpecialActionName = SpecialActionName , IsBlockingAction = IsBlockingAction};
	}
}
