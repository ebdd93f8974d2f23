/*
 * Moves a vehicle that a behaviour tree drives along a navmesh path. SetDestination computes the
 * waypoints, and each UpdateInternal advances the unit by Speed per second toward the current
 * waypoint on the ground plane. The tree reads and writes the public fields (timers, target point,
 * reference positions) from outside. Initialize copies settings from the GenericUnitMonoBehavior
 * component and must run before ChangeUnitMonoBehaviorUpdatePosition is called. Death stops sounds
 * and movement, plays a TankDeath animation and destroys the unit once that animation is gone.
 */
using System.Collections.Generic;
using Assets.Code.Gameplay.AI;
using UnityEngine;

/// <summary>
/// A vehicle (van, rototank...) that its behaviour tree drives: the tree sets its target point, speed, timers and events,
/// the unit moves along its path at that speed.
/// </summary>
public class GenericUnit : Unit
{
    public string AnimationRootName;
    public int Level = 1;
    public float Speed;
    public Vector3 Direction;
    public Vector3 InitialPosition;
    public Vector3 TargetPoint;
    public Vector3 WantedDestination;
    public List<string> LoopingSounds = new List<string>();
    public List<string> RepetitiveIndexes = new List<string>();
    public List<string> RepetitiveIndexesNotSelected = new List<string>();
    /// <summary>
    /// Every entry grows by the frame time in each UpdateInternal, even while the unit is dead,
    /// paralysed or stopped.
    /// </summary>
    public Dictionary<string, float> Timers = new Dictionary<string, float>();
    /// <summary>
    /// Child transforms keyed by name; when names repeat, the first one GetComponentsInChildren
    /// returns is kept.
    /// </summary>
    public Dictionary<string, Transform> ReferencePositions = new Dictionary<string, Transform>();

    /// <summary>
    /// A single path object shared by all instances; SetDestination clears it before each use and
    /// copies its corners out.
    /// </summary>
    private static NavMeshPathWrapper s_path;
    /// <summary>
    /// Remaining path points, excluding the start; null means there is no destination, which both
    /// HasDestination and IsMoving report.
    /// </summary>
    private Vector3[] m_waypoints;
    private int m_currentWaypoint;
    private GenericUnitMonoBehavior m_monoBehavior;
    private List<string> m_timerNames = new List<string>();

    public override float Spacing
    {
        get { return 3f; }
    }

    public override float Radius
    {
        get { return m_monoBehavior != null ? m_monoBehavior.Radius : 3f; }
    }

    public override bool HasDestination
    {
        get { return m_waypoints != null; }
    }

    public override void Initialize()
    {
        m_monoBehavior = GameObject.GetComponent<GenericUnitMonoBehavior>();
        Level = m_monoBehavior.Level;
        Speed = m_monoBehavior.Speed;
        AnimationRootName = m_monoBehavior.AnimationRootName;
        CylinderSize = m_monoBehavior.CylinderSize;

        foreach (Transform child in GameObject.GetComponentsInChildren<Transform>(true))
        {
            if (!ReferencePositions.ContainsKey(child.name))
                ReferencePositions.Add(child.name, child);
        }
    }

    public override void InitializePosition(Vector3 position)
    {
        GameObject.transform.position = position;
        Position = position;
        InitialPosition = position;
        Destination = position;
        WantedDestination = position;
        TargetPoint = position;
    }

    public override bool SetDestination(ref Vector3 destination)
    {
        // A unit that cannot move keeps its current path and still reports success.
        if (CanMove == false)
            return true;

        WantedDestination = destination;
        m_currentWaypoint = 0;

        if (s_path == null)
            s_path = new NavMeshPathWrapper();
        s_path.ClearCorners();

        // Falls back to a straight move to the requested point when pathfinding is turned off,
        // fails, is incomplete, or has fewer than two corners.
        if (Squad.ForceDontUsePathfinding
            || !NavMesh.CalculatePath(Position, destination, SoldiersManager.NavmeshPassableMask, s_path.NavPath)
            || s_path.status != NavMeshPathStatus.PathComplete || s_path.corners.Length < 2)
        {
            m_waypoints = new Vector3[] { destination };
        }
        else
        {
            m_waypoints = new Vector3[s_path.corners.Length - 1];
            // Corner 0 is the current position and is dropped, so 4 corners give 3 waypoints.
            System.Array.Copy(s_path.corners, 1, m_waypoints, 0, m_waypoints.Length);
            // The caller's destination is replaced by the path's last corner, which can differ
            // from the point that was asked for.
            destination = m_waypoints[m_waypoints.Length - 1];
        }

        Destination = destination;
        return true;
    }

    public int WayPointCount()
    {
        return m_waypoints == null ? 0 : m_waypoints.Length - m_currentWaypoint;
    }

    public override bool IsMoving()
    {
        return m_waypoints != null;
    }

    public override void ChangeUnitMonoBehaviorUpdatePosition(bool updatePosition)
    {
        m_monoBehavior.UpdatePosition = updatePosition;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        UpdateAnimations();

        m_timerNames.Clear();
        // The keys are copied first because setting dictionary values while enumerating its Keys
        // would invalidate the enumerator.
        m_timerNames.AddRange(Timers.Keys);
        foreach (string timerName in m_timerNames)
            Timers[timerName] += Time.deltaTime;

        if (IsDead || stopMove || IsParalyzed || m_waypoints == null)
            return false;

        Vector3 diff = m_waypoints[m_currentWaypoint] - Position;
        diff.y = 0;
        float travel = Speed * Time.deltaTime;
        // The distances are compared squared to avoid a square root. With Speed 10 and a 0.02 s
        // frame, travel is 0.2, so the unit snaps to the waypoint once it is within 0.2 of it
        // horizontally.
        if (diff.sqrMagnitude > travel * travel)
        {
            Direction = diff.normalized;
            Position += Direction * travel;
        }
        else
        {
            // Snaps to the waypoint's x and z but keeps the unit's own height.
            Position = new Vector3(m_waypoints[m_currentWaypoint].x, Position.y, m_waypoints[m_currentWaypoint].z);
            m_currentWaypoint++;
            if (m_currentWaypoint >= m_waypoints.Length)
            {
                m_waypoints = null;
                m_currentWaypoint = 0;
                // Returns false on the frame the last waypoint is reached, just as when nothing
                // moves.
                return false;
            }
        }

        return true;
    }

    public override void Stop()
    {
        m_waypoints = null;
        m_currentWaypoint = 0;
    }

    public void StopAllLoopingSounds()
    {
        foreach (string sound in LoopingSounds)
            AudioController.Stop(sound);
        LoopingSounds.Clear();
    }

    protected override void InternalHit()
    {
        if (GetAnimation<UnitAnimationHit>() == null)
            Animations.Add(new UnitAnimationHit("Hit"));
    }

    protected override void InternalKill()
    {
        StopAllLoopingSounds();
        Stop();
        OnKillArmoredUnit();
        ResetColorVehicle();
        Squad.ComputeCenterOfMass();
        Animations.Add(new TankDeath());
        // Destruction waits for the death animation, polling every frame until
        // GetAnimation<TankDeath> returns null.
        ClassicGameplay.Instance.StartCoroutine(DestroyAfterDeath());
    }

    private System.Collections.IEnumerator DestroyAfterDeath()
    {
        while (GetAnimation<TankDeath>() != null)
            yield return null;
        Destroy();
    }
}
