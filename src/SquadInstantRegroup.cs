/*
 * Teleports the living units of the owner squad, or of the squads returned for 0 when the owner is
 * not a Squad, into a square grid placed at a named spawn point, and succeeds at once.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadInstantRegroup : BehaviorNode
{
    public String Destinationstr;

    protected override NodeState UpdateInternal()
    {
        List<Squad> squads = new List<Squad>();

        Squad ownerSquad = BehaviorNode.CurrentOwner as Squad;

        if (ownerSquad != null)
        {
            squads.Add(ownerSquad);
        }
        else
        {
            squads = SoldiersManager.Instance.GetSquads(0);
        }

        Vector3 position = GameplayHelper.GetSpawnPoint(Destinationstr).position;

        int totalUnitCount = 0;
        foreach (Squad squad in squads)
        {
            totalUnitCount += squad.Units.Count;
        }

        int counter = 0;
        foreach (Squad squad in squads)
        {
            foreach (Unit unit in squad.Units)
            {
                if (!unit.IsDead)
                {
                    unit.InitializePosition(position + GetSquareFormationPosition(counter, totalUnitCount));
                }

                // The counter also advances for dead units, so their grid slots stay empty instead
                // of being taken by the next unit.
                counter++;
            }
        }


        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SquadInstantRegroup()
        {
            Destinationstr = Destinationstr
        };
    }

    /// <summary>
    /// Lays units in rows of stride = floor(sqrt(total)) + 1 with 2 units spacing; e.g. total 10
    /// gives stride 4, so index 5 maps to (2, 0, 2).
    /// </summary>
    public static Vector3 GetSquareFormationPosition(int index, int totalUnitCount)
    {
        int stride = ((int) Math.Floor(Mathf.Sqrt(totalUnitCount))) + 1;
        int index1 = index / stride;
        int index2 = index % stride;

        return new Vector3(index1 * 2, 0, index2 * 2);
    }
}
