/*
 * A behaviour-tree action that merges every squad of team 0 into the first one and succeeds at
 * once.
 */
using System;
using System.Collections.Generic;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class GatherAllSoldiers : BehaviorNode
{
    protected override NodeState UpdateInternal()
    {
        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);
        // Starts at 1 so that the first squad is the one kept; with zero or one squad nothing is
        // merged.
        for (int i = 1; i < squads.Count; i++)
        {
            SoldiersManager.Instance.MergeSquads(squads[i], squads[0]);
        }
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new GatherAllSoldiers();
    }
}
