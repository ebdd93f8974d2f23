/*
 * Drives one squad toward the nearest Team 0 squad as a behavior-tree node, doing real work at
 * most every 0.1 s and returning Running in between. The first update runs Initialise, which
 * builds shared rotations, a reusable NavMeshPath and the squad's TargetSquad. Each working tick
 * picks a movement state from the squad's rank in TurtleSquadByPlayerDistance and its
 * ForceKillUnits flag, flags its turtles as followers or not, and runs that state's handler. Move
 * steers through ComputeDirection, which blends a navmesh heading with wall pushes into
 * m_direction, and m_direction also turns the squad container. SetStateMovement lets a wrapping
 * node force the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadTurtleFollowPlayerAction : BehaviorNode
{
    /// <summary>
    /// Seconds between ticks that do work; the next allowed time is kept in m_nextTimer.
    /// </summary>
    private const float UpdateDelay = 0.1f;
    /// <summary>
    /// Reach of the side wall raycasts. A hit at distance d adds a push of (12 - d) * PushCoef
    /// along that side's direction, so a wall 4 units away gives (12 - 4) * -2 = -16.
    /// </summary>
    private const float DistanceFromWalls = 12f;
    /// <summary>
    /// Negative so the push from a side hit points away from that side, toward the open side.
    /// </summary>
    private const float PushCoef = -2f;
    private const float LerpMove = 0.15f;

    /// <summary>
    /// Copied onto the owning squad in Initialise, and also gates the container rotation at the end
    /// of each working tick.
    /// </summary>
    public bool RotateAllSquad = true;
    /// <summary>
    /// Distance ahead of the center of mass that Move aims at, in world units; also restored into
    /// m_speed when WaitDeath ends.
    /// </summary>
    public float NormalSpeed = 10f;
    public float FollowSpeed = 2f;
    public float WaitDuration = 2f;
    /// <summary>
    /// Seconds for the follow timer, armed when a squad first turns follower from None and again
    /// each time Wait runs out.
    /// </summary>
    public float FollowDuration = 3f;
    /// <summary>
    /// Seconds the leading squad holds in WaitDeath after its ForceKillUnits flag is seen.
    /// </summary>
    public float WaitDeathDuration = 1.5f;
    public float RepositionSpeed = 0.2f;

    /// <summary>
    /// When false a working tick returns Success; when true it returns Running, so a parent keeps
    /// ticking this node.
    /// </summary>
    public bool IsBlockingAction;

    //-----------
    private bool m_initialized = false;
    /// <summary>
    /// Smoothed world-space heading; Move normalizes it in place after each ComputeDirection, so
    /// the next blend starts from a unit vector.
    /// </summary>
    private UnityEngine.Vector3 m_direction;
    /// <summary>
    /// Absolute Time.time before which UpdateInternal skips its work; 0 lets the first call
    /// through.
    /// </summary>
    private float m_nextTimer = 0f;
    private float m_speed = 0f;

    /// <summary>
    /// Squads ordered by ascending distance key; the first value leads and each later one ranks
    /// behind the value before it. When empty, the owner is treated as the leader.
    /// </summary>
    private SortedDictionary<float, Squad> TurtleSquadByPlayerDistance = new SortedDictionary<float, Squad>();
    private StateMovement m_stateMovement = StateMovement.None;
    /// <summary>
    /// Absolute Time.time deadline for the timed states Wait, Follow and WaitDeath.
    /// </summary>
    private float m_stateTimer = 0f;
    /// <summary>
    /// Reused by every CalculatePath call and created in Initialise, so ComputeDirection needs
    /// Initialise to have run.
    /// </summary>
    private UnityEngine.NavMeshPath m_path;

    /// <summary>
    /// Static, so all instances share these rotations and only the first Initialise builds them.
    /// </summary>
    private static bool s_quaternionInitialized = false;
    private static UnityEngine.Quaternion s_right;
    private static UnityEngine.Quaternion s_left;
    private static UnityEngine.Quaternion s_right45;
    private static UnityEngine.Quaternion s_left45;

    //KILL
    private List<UnityEngine.Vector3> m_presentUnitsPosition = new List<UnityEngine.Vector3>();
    public int NumberUnitPerLine = 3;
    /// <summary>
    /// Latch set the first working tick ForceKillUnits is seen, so the unit position snapshot is
    /// taken once.
    /// </summary>
    private bool m_killingUnits = false;


    /// <summary>
    /// Leader squads cycle between Move and WaitDeath; followers go from None or Move through Wait
    /// into Follow. Follow and None have no handler below, so they issue no move from this node.
    /// </summary>
    public enum StateMovement
    {
        None,
        Wait,
        Follow,
        Move,
        WaitDeath,
        RepositionAfterDeath
    }

    public SquadTurtleFollowPlayerAction()
    {
    }

    /// <summary>
    /// Note the argument order: repositionSpeed comes before waitDeathDuration, unlike the field
    /// order.
    /// </summary>
    public SquadTurtleFollowPlayerAction(bool isBlockingAction, bool rotateAllSquad, float normalSpeed, float followSpeed,
                                         float waitDuration, float followDuration, float repositionSpeed, float waitDeathDuration)
    {
        IsBlockingAction = isBlockingAction;
        RotateAllSquad = rotateAllSquad;
        NormalSpeed = normalSpeed;
        FollowSpeed = followSpeed;
        WaitDuration = waitDuration;
        FollowDuration = followDuration;
        RepositionSpeed = repositionSpeed;
        WaitDeathDuration = waitDeathDuration;
    }

    /// <summary>
    /// One-time setup run from the first UpdateInternal and again after Reset. The enemy target is
    /// the first entry of GetSquads(0), so that list must hold at least one squad or the list
    /// indexer throws.
    /// </summary>
    void Initialise()
    {
        m_initialized = true;

        Squad currentSquad = BehaviorNode.CurrentOwner as Squad;
        if (!s_quaternionInitialized)
        {
            // Set before filling so the rotations are built once per process: 90° and 45° turns
            // about world up in both senses.
            s_quaternionInitialized = true;
            s_right = UnityEngine.Quaternion.AngleAxis(90, UnityEngine.Vector3.up);
            s_left = UnityEngine.Quaternion.AngleAxis(-90, UnityEngine.Vector3.up);
            s_right45 = UnityEngine.Quaternion.AngleAxis(45, UnityEngine.Vector3.up);
            s_left45 = UnityEngine.Quaternion.AngleAxis(-45, UnityEngine.Vector3.up);
        }
        m_path = new UnityEngine.NavMeshPath();
        m_nextTimer = 0;
        (BehaviorNode.CurrentOwner as Squad).RotateAllSquad = RotateAllSquad;

        foreach (Unit unit in currentSquad.Units)
        {
            unit.ChangeUnitMonoBehaviorUpdatePosition(false);
        }

        //TARGET SQUAD
        List<Squad> ennemies = SoldiersManager.Instance.GetSquads(0);
        currentSquad.TargetSquad = ennemies[0];
    }

    /// <summary>
    /// Per tick: throttle, find the nearest Team 0 squad, fix the owner's movement state from its
    /// rank, push the follower flag to the turtles, run the state handler, then turn the container
    /// toward m_direction.
    /// </summary>
    protected override NodeState UpdateInternal()
    {

        Squad currentOwner = BehaviorNode.CurrentOwner as Squad;
        if (!m_initialized)
        {
            Initialise();
            // Computed once here so CenterOfMass holds a value before the first read below.
            currentOwner.ComputeCenterOfMass();
        }

        if (m_nextTimer > UnityEngine.Time.time)
        {
            return NodeState.Running;
        }
        // Stamped before the work, so a tick at t = 5.00 blocks every call until t = 5.10.
        m_nextTimer = UnityEngine.Time.time + UpdateDelay;

        //current squad center of mass
        UnityEngine.Vector3 currentPosition = currentOwner.CenterOfMass;

        //get closes player squad
        Squad playerSquad = GetPlayerSquad(currentPosition);
        if (playerSquad == null)
        {
            // Fails when no squad with Team 0 exists.
            return NodeState.Fail;
        }

        //get the current squad rank
        bool follower = false;
        Squad firstFollowerSquad = TurtleSquadByPlayerDistance.Count > 0 ? TurtleSquadByPlayerDistance.Values.ElementAt(0) : currentOwner;
        Squad previousSquad = null;
        if (firstFollowerSquad == currentOwner)
        {
            // The leader is put back into Move every tick except while in the death states, so a
            // running WaitDeath timer is not re-armed.
            if (m_stateMovement != StateMovement.WaitDeath && m_stateMovement != StateMovement.RepositionAfterDeath)
            {
                m_stateMovement = StateMovement.Move;

                // ForceKillUnits on the leader switches it into WaitDeath with a deadline of now +
                // WaitDeathDuration.
                if ((BehaviorNode.CurrentOwner as Squad).ForceKillUnits)
                {
                    m_stateTimer = UnityEngine.Time.time + WaitDeathDuration;
                    m_stateMovement = StateMovement.WaitDeath;
                }
            }
        }
        else
        {
            // Starts at 1 because index 0 is the leader handled above; a match makes the owner a
            // follower of the squad one place ahead.
            for (int i = 1; i < (TurtleSquadByPlayerDistance.Count); i++)
            {
                if (TurtleSquadByPlayerDistance.Values.ElementAt(i) == currentOwner)
                {
                    follower = true;
                    previousSquad = TurtleSquadByPlayerDistance.Values.ElementAt(i - 1);
                    // Armed only when entering from None, so later ticks in Follow keep the
                    // original deadline.
                    if (m_stateMovement == StateMovement.None)
                    {
                        m_stateTimer = UnityEngine.Time.time + FollowDuration;
                    }

                    // A leader that drops to follower goes to Wait, which reads whatever
                    // m_stateTimer holds; with a past or 0 timer the wait ends on the next working
                    // tick.
                    if (m_stateMovement == StateMovement.Move)
                    {
                        m_stateMovement = StateMovement.Wait;
                    }
                    else if (m_stateMovement != StateMovement.Wait)
                    {
                        m_stateMovement = StateMovement.Follow;
                    }

                    break;
                }
            }
        }

        //FORCE UNITS TO FOLLOW
        ForceSquadUnitsToFollow(currentOwner, follower);

        //KILLING UNITS
        if (!m_killingUnits && (BehaviorNode.CurrentOwner as Squad).ForceKillUnits)
        {
            // Snapshot each unit's local position moved 1.25 along local z, in Squad.Units order.
            m_killingUnits = true;
            m_presentUnitsPosition.Clear();

            foreach (Unit unit in currentOwner.Units)
            {
                UnityEngine.Vector3 currentUnitPosition = new UnityEngine.Vector3(unit.GameObject.transform.localPosition.x, unit.GameObject.transform.localPosition.y, unit.GameObject.transform.localPosition.z + 1.25f);
                m_presentUnitsPosition.Add(currentUnitPosition);
            }
        }

        // States without a case here (None, Follow) take no action this tick.
        switch (m_stateMovement)
        {
            case StateMovement.Wait:
                {
                    Wait();
                    break;
                }

            case StateMovement.Move:
                {
                    Move(currentPosition, playerSquad, currentOwner);
                    break;
                }

            case StateMovement.WaitDeath:
                {
                    WaitDeath(currentPosition, playerSquad, currentOwner);
                    break;
                }

            case StateMovement.RepositionAfterDeath:
                {
                    RepositionAfterDeath(currentOwner);
                    break;
                }
        }

        if (RotateAllSquad)
        {
            // Named right but holds the heading; the container's forward is turned onto it.
            UnityEngine.Vector3 right = m_direction;
            UnityEngine.Vector3 forward = currentOwner.SquadContainer.transform.forward;

            float angle = GenericTool.AngleSigned(right, forward, UnityEngine.Vector3.up);
            // Maximum turn per step in degrees: deltaTime * π * 57.29578 * 15, where 57.29578
            // converts radians to degrees, i.e. 2700° per second; at deltaTime 0.02 that is 54°.
            float max = UnityEngine.Time.deltaTime * (float)System.Math.PI * 57.29578f * 15f;

            // Larger gaps are closed by the capped step in the sign's direction; smaller ones are
            // closed exactly.
            if (UnityEngine.Mathf.Abs(angle) > max)
            {
                float ry = currentOwner.SquadContainer.transform.localEulerAngles.y - UnityEngine.Mathf.Sign(angle) * max;
                currentOwner.SquadContainer.transform.localEulerAngles = new UnityEngine.Vector3(currentOwner.SquadContainer.transform.localEulerAngles.x, ry, currentOwner.SquadContainer.transform.localEulerAngles.z);
            }
            else
            {
                float ry = currentOwner.SquadContainer.transform.localEulerAngles.y - angle;
                currentOwner.SquadContainer.transform.localEulerAngles = new UnityEngine.Vector3(currentOwner.SquadContainer.transform.localEulerAngles.x, ry, currentOwner.SquadContainer.transform.localEulerAngles.z);
            }
        }


        if (!IsBlockingAction)
        {
            return NodeState.Success;
        }

        return NodeState.Running;
    }

    /// <summary>
    /// Ends the reposition phase by dropping to None and clearing the squad's RepositionSquad; the
    /// next tick's rank logic picks Move or Follow again.
    /// </summary>
    private void RepositionAfterDeath(Squad squad)
    {

        foreach (Turtle unit in squad.Units)
        {
        }
        m_stateMovement = StateMovement.None;
        squad.RepositionSquad = false;
    }

    /// <summary>
    /// Holds the leader until m_stateTimer passes, then resumes Move at NormalSpeed and zeroes the
    /// timer.
    /// </summary>
    private void WaitDeath(UnityEngine.Vector3 current, Squad playerSquad, Squad turtleSquad)
    {
        foreach (Turtle unit in turtleSquad.Units)
        {

        }
        if (UnityEngine.Time.time > m_stateTimer)
        {
            m_stateMovement = StateMovement.Move;
            m_stateTimer = 0;
            m_speed = NormalSpeed;
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Aims NormalSpeed units ahead along the heading: with the default 10 and a heading of (1,0,0)
    /// from (0,0,0), the formation is sent to (10,0,0).
    /// </summary>
    private void Move(UnityEngine.Vector3 current, Squad playerSquad, Squad turtleSquad)
    {
        m_speed = NormalSpeed;

        ComputeDirection(current, playerSquad.CenterOfMass);

        // A zero heading, as before any successful path blend, falls back to the straight line
        // toward the target's center of mass.
        if (m_direction.Equals(UnityEngine.Vector3.zero))
        {
            m_direction = playerSquad.CenterOfMass - current;
        }
        m_direction.Normalize();

        SoldiersManager.Instance.MoveSquadLastFormation(turtleSquad, current + m_direction * m_speed);
    }

    /// <summary>
    /// Turns Wait into Follow once the deadline passes and arms a fresh FollowDuration window.
    /// </summary>
    private void Wait()
    {
        float waitStateTimer = m_stateTimer;
        if (UnityEngine.Time.time > waitStateTimer)
        {
            m_stateMovement = StateMovement.Follow;
            m_stateTimer = UnityEngine.Time.time + FollowDuration;
        }
    }

    /// <summary>
    /// Non-Turtle units are skipped; each turtle's ForceFollower mirrors the rank result, false for
    /// the leader.
    /// </summary>
    private void ForceSquadUnitsToFollow(Squad squad, bool follower)
    {
        foreach (Unit unit in squad.Units)
        {
            Turtle turtle = unit as Turtle;
            if (turtle == null)
            {
                continue;
            }

            turtle.ForceFollower = follower;
        }
    }

    /// <summary>
    /// Blends m_direction toward a navmesh heading plus wall pushes. Returns early, leaving
    /// m_direction unchanged, when no path is found, the path is incomplete or it has no corners.
    /// </summary>
    private void ComputeDirection(UnityEngine.Vector3 position, UnityEngine.Vector3 destination)
    {
        UnityEngine.Vector3 tmpDirection = UnityEngine.Vector3.zero;

        UnityEngine.Vector3[] positions;
        bool ret = UnityEngine.NavMesh.CalculatePath(position, destination, SoldiersManager.NavmeshPassableMask, m_path);
        if (ret && m_path.status == UnityEngine.NavMeshPathStatus.PathComplete)
        {
            // Corner 0 is the path's start, so with two or more corners the heading aims at the
            // next corner; a single corner is used as is.
            if (m_path.corners.Length >= 2)
            {
                positions = new UnityEngine.Vector3[m_path.corners.Length - 1];
                System.Array.Copy(m_path.corners, 1, positions, 0, m_path.corners.Length - 1);

                tmpDirection = (positions[0] - position);
            }
            else if (m_path.corners.Length == 1)
            {
                positions = new UnityEngine.Vector3[m_path.corners.Length];
                System.Array.Copy(m_path.corners, 0, positions, 0, m_path.corners.Length);

                tmpDirection = (positions[0] - position);
            }
            else
            {
                positions = null;
                return;
            }
        }
        else
        {
            positions = null;
            return;
        }

        //FRONT
        UnityEngine.Vector3 rightDirection = s_right * m_direction;
        // The side directions come from the previous heading, before the blend at the end.
        rightDirection.Normalize();
        UnityEngine.Vector3 leftDirection = s_left * m_direction;
        leftDirection.Normalize();

        float newLowestDistance;
        UnityEngine.RaycastHit hit;
        UnityEngine.Ray ray = new UnityEngine.Ray(position, rightDirection);
        // Only colliders on the layer named "Not Walkable" count as walls.
        if (UnityEngine.Physics.Raycast(ray, out hit, DistanceFromWalls, 1 << UnityEngine.LayerMask.NameToLayer("Not Walkable")))
        {
            UnityEngine.Debug.DrawLine(position, position + (rightDirection * DistanceFromWalls), UnityEngine.Color.green, DistanceFromWalls);
            newLowestDistance = DistanceFromWalls - hit.distance;
            newLowestDistance *= PushCoef;

            UnityEngine.Debug.DrawLine(position, position + (rightDirection * newLowestDistance), UnityEngine.Color.red, newLowestDistance);
            tmpDirection += rightDirection * newLowestDistance;
        }
        else
        {
            // When the 90° ray misses, a 45° ray is tried; its push still acts along the 90°
            // direction.
            UnityEngine.Vector3 right45Direction = s_right45 * m_direction;
            right45Direction.Normalize();
            ray = new UnityEngine.Ray(position, right45Direction);
            if (UnityEngine.Physics.Raycast(ray, out hit, DistanceFromWalls, 1 << UnityEngine.LayerMask.NameToLayer("Not Walkable")))
            {
                UnityEngine.Debug.DrawLine(position, position + (right45Direction * DistanceFromWalls), UnityEngine.Color.green, DistanceFromWalls);
                newLowestDistance = DistanceFromWalls - hit.distance;
                newLowestDistance *= PushCoef;

                UnityEngine.Debug.DrawLine(position, position + (rightDirection * newLowestDistance), UnityEngine.Color.red, newLowestDistance);
                tmpDirection += rightDirection * newLowestDistance;
            }
            else
            {
                UnityEngine.Debug.DrawLine(position, position + (right45Direction * DistanceFromWalls), UnityEngine.Color.black, DistanceFromWalls);
            }
        }

        ray = new UnityEngine.Ray(position, leftDirection);
        if (UnityEngine.Physics.Raycast(ray, out hit, DistanceFromWalls, 1 << UnityEngine.LayerMask.NameToLayer("Not Walkable")))
        {
            UnityEngine.Debug.DrawLine(position, position + (leftDirection * DistanceFromWalls), UnityEngine.Color.blue, DistanceFromWalls);
            newLowestDistance = DistanceFromWalls - hit.distance;
            newLowestDistance *= PushCoef;

            UnityEngine.Debug.DrawLine(position, position + (leftDirection * newLowestDistance), UnityEngine.Color.cyan, newLowestDistance);
            tmpDirection += leftDirection * newLowestDistance;
        }
        else
        {
            UnityEngine.Vector3 left45Direction = s_left45 * m_direction;
            left45Direction.Normalize();
            ray = new UnityEngine.Ray(position, left45Direction);
            if (UnityEngine.Physics.Raycast(ray, out hit, DistanceFromWalls, 1 << UnityEngine.LayerMask.NameToLayer("Not Walkable")))
            {
                UnityEngine.Debug.DrawLine(position, position + (left45Direction * DistanceFromWalls), UnityEngine.Color.blue, DistanceFromWalls);
                newLowestDistance = DistanceFromWalls - hit.distance;
                newLowestDistance *= PushCoef;

                UnityEngine.Debug.DrawLine(position, position + (leftDirection * newLowestDistance), UnityEngine.Color.cyan, newLowestDistance);
                tmpDirection += leftDirection * newLowestDistance;
            }

            UnityEngine.Debug.DrawLine(position, position + (left45Direction * DistanceFromWalls), UnityEngine.Color.black, DistanceFromWalls);
        }

        // Moves only 1.5% of the way per tick: heading (0,0,1) and target (20,0,0) give
        // (0.3,0,0.985), which Move then normalizes.
        m_direction = UnityEngine.Vector3.Lerp(m_direction, tmpDirection, 0.015f);

        UnityEngine.Debug.DrawLine(position, position + m_direction);
    }

    /// <summary>
    /// Returns the Team 0 squad whose center of mass is nearest by squared distance, or null if
    /// none; on a tie the lower index wins because the test is strict.
    /// </summary>
    private static Squad GetPlayerSquad(UnityEngine.Vector3 position)
    {
        float lowestDistance = float.MaxValue;
        Squad playerSquad = null;
        for (int squadIndex = 0; squadIndex < SoldiersManager.Instance.SquadCount; squadIndex++)
        {
            Squad squad = SoldiersManager.Instance.GetSquad(squadIndex);
            if (squad.Team == 0)
            {
                float distance = (position - squad.CenterOfMass).sqrMagnitude;
                if (distance < lowestDistance)
                {
                    lowestDistance = distance;
                    playerSquad = squad;
                }
            }
        }
        return playerSquad;
    }

    /// <summary>
    /// Only makes the next update re-run Initialise; state, timers, heading and the kill latch
    /// carry over.
    /// </summary>
    public override void Reset()
    {
        m_initialized = false;
    }

    /// <summary>
    /// Copies configuration only; runtime state starts fresh in the new node.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        SquadTurtleFollowPlayerAction node = new SquadTurtleFollowPlayerAction(IsBlockingAction, RotateAllSquad, NormalSpeed, FollowSpeed,
                                                                               WaitDuration, FollowDuration, RepositionSpeed, WaitDeathDuration)
        {
            IsBlockingAction = IsBlockingAction,
            RotateAllSquad = RotateAllSquad,
            NormalSpeed = NormalSpeed,
            FollowSpeed = FollowSpeed,
            WaitDuration = WaitDuration,
            FollowDuration = FollowDuration,
            RepositionSpeed = RepositionSpeed,
            WaitDeathDuration = WaitDeathDuration
        };
        return node;
    }

    /// <summary>
    /// Lets a wrapping node override the state; None is reassigned by the rank logic on the next
    /// working tick.
    /// </summary>
    public void SetStateMovement(StateMovement movement)
    {
        m_stateMovement = movement;
    }
}
