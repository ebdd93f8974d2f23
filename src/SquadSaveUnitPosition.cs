/*
 * Saves the position of every living unit, under SaveName, for a chosen set of squads. The squads
 * come from this node's out objects in the current tree when such a list exists. Otherwise the
 * owner is used if ApplyOnOwner is set. If that leaves no squads, all player squads are used.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadSaveUnitPosition : BehaviorNode
{
	public string SaveName;
	public bool ApplyOnOwner;


	protected override NodeState UpdateInternal()
	{
		List<Squad> squads = new List<Squad>();
		// A non-null list with no Squad entries still skips the owner branch and falls through to
		// the player squads.
		var outObject = BehaviorTree.CurrentTree.GetOutObject(Guid);
		if (outObject != null)
		{

			foreach (var o in outObject)
			{
				if (o is Squad)
				{
					squads.Add((Squad) o);
				}
			}
		}
		else if (ApplyOnOwner) 
		{
			Squad owner = CurrentOwner as Squad;
			if (owner != null)
			{
				squads.Add(owner);
			}
		}

		if( squads.Count == 0 )
			squads = SoldiersManager.Instance.GetSquads (TeamInformations.TeamPlayer);

		if (squads != null)
		{
			foreach (Squad squad in squads)
			{
				foreach (Unit unit in squad.Units)
				{
					if (unit.IsDead == false)
					{
						unit.SavePosition(SaveName);					
					}
				}
			}
		}


		return NodeState.Success;
	}

	
	protected override BehaviorNode CopyInternal()
	{
		return new SquadSaveUnitPosition {ApplyOnOwner = ApplyOnOwner, SaveName = SaveName };
	}
}
