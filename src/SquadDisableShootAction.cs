/*
 * Sets or clears DisableShoot on squads chosen in priority order: the Squad objects among this
 * node's out objects, else the owner squad when ApplyOnOwner is set, else the squads
 * SoldiersManager returns for 0. It always succeeds.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadDisableShootAction : BehaviorNode
{
    public bool Disable;
    public bool ApplyOnOwner;

    protected override NodeState UpdateInternal()
    {
        List<Squad> squads = new List<Squad>();

        List<object> outObject = BehaviorTree.CurrentTree.GetOutObject(Guid);

        if (outObject != null)
        {
            foreach (object obj in outObject)
            {
                if (obj is Squad)
                {
                    squads.Add((Squad)obj);
                }
            }
        }
        else if (ApplyOnOwner)
        {
            Squad owner = BehaviorNode.CurrentOwner as Squad;

            if (owner != null)
            {
                squads.Add(owner);
            }
        }

        // Also reached when out objects exist but none is a Squad, so a link to non-squad objects
        // ends up affecting the fallback squads.
        if (squads.Count == 0)
        {
            squads = SoldiersManager.Instance.GetSquads(0);
        }

        if (squads != null)
        {
            foreach (Squad squad in squads)
            {
                squad.DisableShoot = Disable;
            }
        }

        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SquadDisableShootAction
        {
            ApplyOnOwner = ApplyOnOwner,
            Disable = Disable
        };
    }
}
