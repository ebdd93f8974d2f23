/*
 * Behavior node that checks whether any unit in the player team's squads is within Distance of a
 * scene object found by name. With Superior false it succeeds as soon as one unit is close. With
 * Superior true it succeeds only when no unit is close, and keeps Running otherwise.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
[CategorizeClass("Micro")]
public class WaitSoldierAround : BehaviorNode
{
    public string Location;
    public float Distance;
    public bool Superior;
    
    public WaitSoldierAround()
    {
    }

    public override Vector2 EditorSize
    {
        get { return new Vector2(260, 100); }
    }

    protected override NodeState UpdateInternal()
    {
        // The object is looked up by name on every update.
        GameObject location = GameObject.Find(Location);
        Vector3 pos = location.transform.position;

        List<Squad> squads = SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer);

        foreach (Squad s in squads)
        {
            foreach (Unit u in s.Units)
            {
                Vector3 diff = u.Position - pos;
                // Squared lengths are compared, so no square root is needed. With Distance 5, a
                // squared offset of 24 passes but 25 does not, so a unit exactly on the radius
                // counts as outside.
                if (diff.sqrMagnitude < Distance * Distance)
                {
                    if (Superior)
                    {
                        return NodeState.Running;
                    }
                    else
                    {
                        return NodeState.Success;
                    }
                }
            }
        }
        // Reached only when no unit is inside the radius, which includes the case of having no
        // squads or no units.
        if (Superior)
        {
            return NodeState.Success;
        }
        return NodeState.Running;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new WaitSoldierAround()
        {
            Location = Location,
            Distance = Distance,
            Superior = Superior,
        };
    }
}
