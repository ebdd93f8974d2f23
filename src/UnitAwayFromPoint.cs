/*
 * Scatters living units of the owner squad, or of the squads returned for 0 when the owner is not
 * a Squad, into a band around a named spawn point, then stays Running until every chosen squad
 * reports CurrentlyMoving as zero. Destinations are chosen only on the first update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class UnitAwayFromPoint : BehaviorNode
{
    public string PointName;
    public float MinDistance;
    public float MaxDistance;
    private bool m_isInitialized = false;

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(200, 80);
        }
    }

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

        if (!m_isInitialized)
        {
            Vector3 pointPos = GameplayHelper.GetSpawnPoint(PointName).position;

            foreach (Squad squad in squads)
            {
                foreach (Unit unit in squad.Units)
                {
                    if (!unit.IsDead)
                    {
                        Vector3 dir = (unit.Position - pointPos);
                        // A unit standing exactly on the point gets a zero bearing and lands
                        // within the disc around the point itself.
                        Vector3 unitToCenterVector = dir.normalized;

                        Vector2 randomPos = UnityEngine.Random.insideUnitCircle;
                        // Each target is the point pushed along the unit's own bearing by (Min +
                        // Max) / 2 plus a random offset in a disc of radius (Max - Min) / 2; e.g.
                        // Min 4 and Max 10 give 7 plus up to 3, so the result is 4 to 10 units
                        // from the point.
                        Vector3 randomVector = new Vector3(randomPos.x, 0, randomPos.y) * ((MaxDistance - MinDistance) / 2);

                        Vector3 newPos = pointPos + unitToCenterVector * (MaxDistance + MinDistance) / 2 + randomVector;

                        unit.SetDestination(ref newPos);
                    }
                }
            }

            m_isInitialized = true;

            return NodeState.Running;
        }

        foreach (Squad squad in squads)
        {
            if (squad.CurrentlyMoving != 0)
            {
                return NodeState.Running;
            }
        }

        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new UnitAwayFromPoint
        {
            PointName = PointName,
            MinDistance = MinDistance,
            MaxDistance = MaxDistance,
        };
    }
}
