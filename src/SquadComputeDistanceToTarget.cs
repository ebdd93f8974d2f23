/*
 * Picks, among every unit of the squads SoldiersManager returns for 0, the one nearest the owner
 * squad's first unit on the ground plane, and stores that distance and the unit's squad as tree
 * globals under the configured names. It always succeeds, even when no unit was found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadComputeDistanceToTarget : BehaviorNode
{
    public string DistanceName;
    public string SquadName;

    [Browsable(false)]
    public string NodeDestinationGuid { get; set; }

    protected override NodeState UpdateInternal()
    {
        Squad thisSquad = BehaviorNode.CurrentOwner as Squad;
        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);

        // Starts at int.MaxValue held as a float (2147483648); if no unit is scanned, that value
        // and a null squad are what get stored.
        float minDistance = int.MaxValue;
        Squad targetSquad = null;

        foreach (Squad squad in squads)
        {
            foreach (Unit unit in squad.Units)
            {
                float distance = GenericTool.GetDistanceWithoutYSq(unit.Position, thisSquad.FirstUnit.Position);

                if (distance < minDistance)
                {
                    minDistance = distance;
                    targetSquad = squad;
                }
            }
        }

        BehaviorTree.CurrentTree.AddGlobalVar(DistanceName, minDistance);
        BehaviorTree.CurrentTree.AddGlobalVar(SquadName, targetSquad);

        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SquadComputeDistanceToTarget
        {
            DistanceName = DistanceName,
            SquadName = SquadName
        };
    }
}
