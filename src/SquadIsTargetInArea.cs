/*
 * Finds the area named by the first unit's AreaToDefend once, then each update succeeds as soon as
 * any unit of the squads returned for 0 lies strictly within Distance of it, making that unit's
 * squad the owner's target.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadIsTargetInArea : BehaviorNode
{
    public float Distance;
    private Vector3 m_destination;
    private bool m_isInitialized;
    private Transform m_destinationGo;

    protected override NodeState UpdateInternal()
    {
        Squad squad = BehaviorNode.CurrentOwner as Squad;

        if (!m_isInitialized)
        {
            if (m_destinationGo == null)
            {
                // Looks first for a spawn point of that name, then for a scene object; if neither
                // exists the node fails and tries again next update, since the flag stays false.
                m_destinationGo = GameplayHelper.GetSpawnPoint(squad.FirstUnit.AreaToDefend);

                if (m_destinationGo == null)
                {
                    GameObject baseGO = GameObject.Find(squad.FirstUnit.AreaToDefend);

                    if (baseGO != null)
                    {
                        m_destinationGo = baseGO.transform;
                    }
                    else
                    {
                        return NodeState.Fail;
                    }
                }
            }

            // The transform is kept across Reset, so a rerun reuses it but re-reads its position.
            m_destination = m_destinationGo.position;
            m_isInitialized = true;
        }

        // Distance de la cible actuelle

        List<Squad> playerSquads = SoldiersManager.Instance.GetSquads(0);

        foreach (Squad playerSquad in playerSquads)
        {
            foreach (Unit unit in playerSquad.Units)
            {
                Vector3 tosquadpos = unit.Position - m_destination;

                // Compares squared lengths, e.g. Distance 5 accepts units whose squared offset is
                // below 25; the first matching unit in list order wins.
                if (tosquadpos.sqrMagnitude < Distance * Distance)
                {
                    squad.TargetSquad = playerSquad;

                    if (squad.FirstUnit is GenericUnit)
                    {
                        (squad.FirstUnit as GenericUnit).WantedDestination = squad.TargetSquad.FirstUnit.Position;
                    }

                    return NodeState.Success;
                }
            }
        }

        return NodeState.Fail;
    }

    public override void Reset()
    {
        m_isInitialized = false;
    }

    protected override BehaviorNode CopyInternal()
    {
        SquadIsTargetInArea squadIsTargetInArea = new SquadIsTargetInArea
        {
            Distance = Distance
        };
        return squadIsTargetInArea;
    }
}
