/*
 * Behaviour node that kills every unit of the squads given as out objects. With none given, it
 * targets the owner or the squad last created by SpawnAction, depending on ApplyOnOwner. It
 * returns Success.
 */
using System;
using System.Collections.Generic;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class DestroySquad : BehaviorNode, IInableBehavior
{
    public bool ApplyOnOwner;

    protected override NodeState UpdateInternal()
    {
        List<object> squads = BehaviorTree.CurrentTree.GetOutObject(Guid);
        if (squads == null)
        {
            squads = new List<object>() { ApplyOnOwner ? CurrentOwner : SpawnAction.LastCreatedSquad };
        }

        foreach (object o in squads)
        {
            Squad squad = o as Squad;
            if (squad == null)
            {
                continue;
            }

            // Iterates over a copy, so a kill that removes the unit from Units does not disturb
            // the loop.
            foreach (Unit unit in squad.Units.ToArray())
            {
                unit.Kill(true);
            }
        }

        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new DestroySquad() { ApplyOnOwner = ApplyOnOwner };
    }
}
