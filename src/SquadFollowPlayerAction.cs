/*
 * Steers the owner squad toward the nearest team-0 squad along the navmesh while pushing it away
 * from nearby unwalkable geometry, re-planning at most every 0.1 s. Each plan finds the target
 * with GetPlayerSquad, smooths the heading m_direction in ComputeDirection, orders a short move
 * along it and re-expresses every unit's formation offset in the new facing. The node stays
 * Running and fails only when no team-0 squad exists. The rotation constants are static and built
 * once for all instances.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadFollowPlayerAction : BehaviorNode
{
    /// <summary>
    /// Minimum time in seconds between two plans; updates in between return Running without
    /// touching the squad.
    /// </summary>
    private const float UpdateDelay = 0.1f;

    /// <summary>
    /// Length of the side rays used to detect walls, and the distance at which their push fades to
    /// zero.
    /// </summary>
    private const float DistanceFromWalls = 12;
    /// <summary>
    /// Negative so that a wall hit on one side pushes the heading toward the opposite side.
    /// </summary>
    private const float PushCoef = -2;
    private const float LerpMove = 0.15f;

    private static bool s_quaternionInitialized = false;
    private static Quaternion s_right, s_left, s_right45, s_left45;

    private bool m_initialized;
    private Vector3 m_direction;
    /// <summary>
    /// Reused path buffer created in Initialise, so each plan fills the same NavMeshPath.
    /// </summary>
    private NavMeshPath m_path;
    private float m_nextTimer;

    private void Initialise()
    {
        if (!s_quaternionInitialized)
        {
            s_quaternionInitialized = true;
            s_right = Quaternion.AngleAxis(90, Vector3.up);
            s_left = Quaternion.AngleAxis(-90, Vector3.up);
            s_right45 = Quaternion.AngleAxis(45, Vector3.up);
            s_left45 = Quaternion.AngleAxis(-45, Vector3.up);
        }

        m_initialized = true;

        m_nextTimer = 0;
        Squad squad = CurrentOwner as Squad;
        squad.FollowerSquad = true;

        m_path = new NavMeshPath();
    }

    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;

        if (!m_initialized)
        {
            Initialise();
        }

        // While the squad is halted to fire, no plan happens and the timer is left untouched, so
        // planning resumes on the first update after the flag clears.
        if (squad.IsStoppedToFire)
        {
            return NodeState.Running;
        }

        if (m_nextTimer > Time.time)
        {
            return NodeState.Running;
        }


        squad.ComputeCenterOfMass();

        Vector3 position = squad.CenterOfMass;
        Squad playerSquad = GetPlayerSquad(position);

        if (playerSquad == null)
        {
            return NodeState.Fail;
        }

        // The timer advances only once a target exists, so after a Fail the next update tries
        // again immediately.
        m_nextTimer = Time.time + UpdateDelay;
        ComputeDirection(position, playerSquad.CenterOfMass);

        // m_direction stays zero when ComputeDirection has never got past its path check; the
        // straight line to the target then seeds it.
        if (m_direction.Equals(Vector3.zero))
        {
            m_direction = playerSquad.CenterOfMass - position;
        }

        m_direction.Normalize();

        // Moves toward a point 10 units ahead along the normalised heading, not to the target
        // itself, so each plan only advances the squad a short step.
        SoldiersManager.Instance.MoveSquadLastFormation(squad, position + (m_direction * 10));

        Vector3 squadPosition = squad.CenterOfMass;
        // Facing of the heading combined with a fixed -225 degree yaw; it places each unit's
        // Destination around CenterOfMass as read after the move order, and its TargetPosition
        // around position, the centre read before it.
        Quaternion squadRotation = Quaternion.LookRotation(m_direction, Vector3.up) * Quaternion.Euler(0, -225, 0);

        foreach (Unit unit in squad.Units)
        {
            unit.Destination = squadPosition + squadRotation * unit.OriginalOffset;
            unit.TargetPosition = position + squadRotation * unit.OriginalOffset;
        }

        // The centre is recomputed, then the inverse rotation turns each TargetPosition back into
        // an offset in the squad's local frame, so the next plan starts from offsets that match
        // the facing just applied.
        squad.ComputeCenterOfMass();
        position = squad.CenterOfMass;
        squadRotation = Quaternion.Inverse(squadRotation);

        foreach (Unit unit in squad.Units)
        {
            unit.OriginalOffset = squadRotation * (unit.TargetPosition - position);
        }

        return NodeState.Running;
    }

    private void ComputeDirection(Vector3 position, Vector3 destination)
    {
        Vector3 wantedNewDirection = Vector3.zero;

        bool hasPath = NavMesh.CalculatePath(
            position,
            destination,
            SoldiersManager.NavmeshPassableMask,
            m_path);

        // A failed or partial path leaves m_direction unchanged and skips wall avoidance for this
        // plan.
        if (hasPath && m_path.status == NavMeshPathStatus.PathComplete)
        {
            // corners[0] is the start point, so corners[1] is the next waypoint to head for; a
            // single corner is used as is.
            if (m_path.corners.Length >= 2)
            {
                wantedNewDirection = m_path.corners[1] - position;
            }
            else if (m_path.corners.Length == 1)
            {
                wantedNewDirection = m_path.corners[0] - position;
            }
            else
            {
                return;
            }
        }
        else
        {
            return;
        }

        float computedDistance;

        Vector3 rightDir = s_right * m_direction;
        rightDir.Normalize();

        Vector3 leftDir = s_left * m_direction;
        leftDir.Normalize();

        RaycastHit raycastHit;
        Ray ray = new Ray(position, rightDir);

        // A wall hit at distance d adds (12 - d) * -2 along the probe, e.g. a hit 4 units to the
        // right adds 16 units toward the left; closer walls push harder.
        if (Physics.Raycast(ray, out raycastHit, DistanceFromWalls, 1 << LayerMask.NameToLayer("Not Walkable")))
        {
            Debug.DrawLine(position, position + rightDir * DistanceFromWalls, Color.green, DistanceFromWalls);
            computedDistance = DistanceFromWalls - raycastHit.distance;
            computedDistance *= PushCoef;
            Debug.DrawLine(position, position + rightDir * computedDistance, Color.red, computedDistance);
            wantedNewDirection += rightDir * computedDistance;
        }
        else
        {
            // When the perpendicular ray is clear, a 45 degree ray catches walls ahead on that
            // side, but its push is still applied along the perpendicular rightDir.
            Vector3 rightDir45 = s_right45 * m_direction;
            rightDir45.Normalize();
            ray = new Ray(position, rightDir45);
            if (Physics.Raycast(ray, out raycastHit, DistanceFromWalls, 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                Debug.DrawLine(position, position + rightDir45 * DistanceFromWalls, Color.green, DistanceFromWalls);
                computedDistance = DistanceFromWalls - raycastHit.distance;
                computedDistance *= PushCoef;
                Debug.DrawLine(position, position + rightDir * computedDistance, Color.red, computedDistance);
                wantedNewDirection += rightDir * computedDistance;
            }
            else
            {
                Debug.DrawLine(position, position + rightDir45 * DistanceFromWalls, Color.black, DistanceFromWalls);
            }
        }

        ray = new Ray(position, leftDir);
        if (Physics.Raycast(ray, out raycastHit, DistanceFromWalls, 1 << LayerMask.NameToLayer("Not Walkable")))
        {
            Debug.DrawLine(position, position + leftDir * DistanceFromWalls, Color.blue, DistanceFromWalls);
            computedDistance = DistanceFromWalls - raycastHit.distance;
            computedDistance *= PushCoef;
            Debug.DrawLine(position, position + leftDir * computedDistance, Color.cyan, computedDistance);
            wantedNewDirection += leftDir * computedDistance;
        }
        else
        {
            Vector3 leftDir45 = s_left45 * m_direction;
            leftDir45.Normalize();
            ray = new Ray(position, leftDir45);
            if (Physics.Raycast(ray, out raycastHit, DistanceFromWalls, 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                Debug.DrawLine(position, position + leftDir45 * DistanceFromWalls, Color.blue, DistanceFromWalls);
                computedDistance = DistanceFromWalls - raycastHit.distance;
                computedDistance *= PushCoef;
                Debug.DrawLine(position, position + leftDir * computedDistance, Color.cyan, computedDistance);
                wantedNewDirection += leftDir * computedDistance;
            }
            Debug.DrawLine(position, position + leftDir45 * DistanceFromWalls, Color.black, DistanceFromWalls);
        }

        // Moves the heading only 1.5% toward the wanted vector per plan; since that vector is not
        // normalised, path length and wall pushes weigh against each other in raw units.
        m_direction = Vector3.Lerp(m_direction, wantedNewDirection, 0.015f);
        Debug.DrawLine(position, position + m_direction);
    }

    public override void Reset()
    {
        m_initialized = false;
        m_nextTimer = float.MaxValue;
    }

    /// <summary>
    /// Returns the team-0 squad whose stored centre is nearest the given point by squared distance,
    /// or null if none exists.
    /// </summary>
    private static Squad GetPlayerSquad(Vector3 position)
    {
        float minDistance = float.MaxValue;
        Squad computedSquad = null;
        for (int i = 0; i < SoldiersManager.Instance.SquadCount; i++)
        {
            Squad squad = SoldiersManager.Instance.GetSquad(i);
            if (squad.Team == 0)
            {
                float distance = (position - squad.CenterOfMass).sqrMagnitude;
                if (distance < minDistance)
                {
                    minDistance = distance;
                    computedSquad = squad;
                }
            }
        }

        return computedSquad;
    }

    protected override BehaviorNode CopyInternal()
    {
        var copy = new SquadFollowPlayerAction();
        return copy;
    }
}
