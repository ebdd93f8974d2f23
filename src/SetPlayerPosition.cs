/*
 * A behaviour-tree action that moves the first player squad to a named spawn point, keeping its
 * formation, and centres the camera there.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Tuto")]
public class SetPlayerPosition : BehaviorNode
{
    public string WorldTagName;

    protected override NodeState UpdateInternal()
    {
        Vector3 position = GameplayHelper.GetSpawnPoint(WorldTagName).position;
        Squad squad = SoldiersManager.Instance.GetSquad(0, 0);
        Vector3 centerOfMass = squad.CenterOfMass;

        foreach (Unit unit in squad.Units)
        {
            // Each unit keeps its offset from the centre: with the centre at (2,0,2), a unit at
            // (3,0,2) and a target at (10,0,10), the unit lands at (11,0,10).
            unit.InitializePosition(position + unit.Position - centerOfMass);
        }

        // The centre is recomputed from the new positions.
        squad.ComputeCenterOfMass();
        UI.Instance.SetCameraPosition(position);
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SetPlayerPosition() { WorldTagName = WorldTagName };
    }
}
