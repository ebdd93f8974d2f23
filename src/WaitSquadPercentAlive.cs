/*
 * Behavior node that waits until the watched squads drop to or below Percent, measured either by
 * surviving unit count or by total life points. On its first update it picks the squads to watch:
 * objects passed to this node through the tree come first, then the owner squad when ApplyOnOwner
 * is set, and otherwise the squad that SpawnAction created last. Reset makes it pick them again.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro")]
public class WaitSquadPercentAlive : BehaviorNode, IInableBehavior
{
    [Order(1)]
    public float Percent;

    [Order(2)]
    public bool CheckOnLifePoint;

    [Order(3)]
    public bool ApplyOnOwner;

    private bool m_isInitialized;
    private List<Squad> m_squads;

    public WaitSquadPercentAlive()
    {
    }

    public WaitSquadPercentAlive(float percent, bool checkOnLifePoint = false, bool applyOnOwner = false)
    {
        Percent = percent;
        CheckOnLifePoint = checkOnLifePoint;
        ApplyOnOwner = applyOnOwner;
    }

    [XmlIgnore]
    public override Color Color
    {
        get { return new Color(1.0f, 0.65f, 0.15f); }
    }

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get { return new Vector2(200, 80); }
    }

    protected override NodeState UpdateInternal()
    {
        if (!m_isInitialized)
        {
            m_squads = new List<Squad>();

            // Objects are looked up by this node's Guid, and each entry is cast to Squad.
            var inObject = BehaviorTree.CurrentTree.GetOutObject(Guid);

            if (inObject != null)
            {
                foreach (var obj in inObject)
                {
                    m_squads.Add((Squad)obj);
                }
            }
            else if (ApplyOnOwner)
            {
                Squad squad = CurrentOwner as Squad;
                m_squads.Add(squad);
            }
            else
            {
                m_squads.Add(SpawnAction.LastCreatedSquad);
            }
            m_isInitialized = true;
        }

        if (!CheckOnLifePoint)
        {
            // In count mode each squad is judged on its own. Any squad still above the threshold
            // keeps the node Running, so success needs every squad at or below it. For example, 3
            // of 10 units gives 30, which is not above a Percent of 30, so that squad passes.
            foreach (var squad in m_squads)
            {
                var percent = (float)squad.Count / squad.InitialCount;

                if ((percent * 100.0f) > Percent)
                {
                    return NodeState.Running;
                }
            }
        }
        else
        {
            // Life mode pools all units of all squads into one ratio, so a healthy squad can
            // offset a weak one. Only units currently in Units are counted.
            float initialLifePoints = 0.0f;
            float lifePoints = 0.0f;

            foreach (var squad in m_squads)
            {
                foreach (var unit in squad.Units)
                {
                    lifePoints += unit.Life;
                    initialLifePoints += unit.InitialLife;
                }
            }

            // With no units both sums are zero and the ratio is NaN. A greater-than comparison
            // with NaN is false, so the node succeeds.
            var percent = lifePoints / initialLifePoints;

            if ((percent * 100.0f) > Percent)
            {
                return NodeState.Running;
            }
        }

        return NodeState.Success;
    }

    public override void Reset()
    {
        // Clearing the flag makes the next update rebuild the squad list, so it picks up newly
        // passed objects or a newly spawned squad.
        m_isInitialized = false;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new WaitSquadPercentAlive(Percent, CheckOnLifePoint, ApplyOnOwner);
    }
}
