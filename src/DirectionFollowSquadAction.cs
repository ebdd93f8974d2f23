/*
 * Action node that keeps the owning squad moving along a fixed direction: at most once per second
 * of Time.time it orders the squad, in its last formation, toward a point 20 times m_direction
 * beyond its current center of mass. It never finishes by itself and returns Running on every
 * update.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class DirectionFollowSquadAction : BehaviorNode
{
    /// <summary>
    /// Scaled by 20, so its length sets the lead: (1,0,0) from a center at (5,0,5) sends the squad
    /// to (25,0,5).
    /// </summary>
    public Vector3 m_direction;

    bool m_initialized;
    float m_nextTimer;

    public DirectionFollowSquadAction(Vector3 direction)
    {
        m_direction = direction;
    }

    public DirectionFollowSquadAction()
    {
    }

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(260, 60);
        }
    }

    protected override NodeState UpdateInternal()
    {
        // After construction or Reset, the first update zeroes the timer so the first move order
        // goes out at once.
        if (!m_initialized)
        {
            m_initialized = true;
            m_nextTimer = 0;
        }

        if (m_nextTimer > Time.time)
        {
            return NodeState.Running;
        }

        // The timer is rearmed before the order, so the next order comes no sooner than one second
        // later.
        m_nextTimer = Time.time + 1.0f;

        Squad squad = CurrentOwner as Squad;
        Vector3 com = squad.CenterOfMass;

        SoldiersManager.Instance.MoveSquadLastFormation(squad, com + m_direction * 20.0f);
        return NodeState.Running;
    }

    public override void Reset()
    {
        m_initialized = false;
        // The cleared m_initialized flag wins on the next update, which sets the timer back to 0.
        m_nextTimer = float.MaxValue;
    }

    protected override BehaviorNode CopyInternal()
    {
        var copy = new DirectionFollowSquadAction(m_direction);
        return copy;
    }
}
