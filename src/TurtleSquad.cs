/*
 * Drives a squad of turtles as one formation. Initialize spawns one placeholder object per unit
 * under the squad container; each frame Update moves and turns the container toward a steered
 * target point, and every unit is sent to its placeholder's world position. A small state machine
 * decides when the current line opens its doors, when the squad returns to its defended area, and
 * when a dead line is removed. Lines are removed from the highest index down, and the squad object
 * is destroyed once none remain. TurtleSquadManager sets SquadToFollow and FollowSpeedFactor so
 * that squads queue behind the one nearest the player.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurtleSquad : MonoBehaviour
{
    private const float UpdateDelay = 0.02f;
    /// <summary>
    /// Length of every wall-probe raycast, and the range inside which a wall pushes the steering
    /// direction.
    /// </summary>
    private const float DistanceFromWalls = 12;
    /// <summary>
    /// Negative, so the push points away from the wall that was hit rather than toward it.
    /// </summary>
    private const float PushCoef = -1;
    private const float LerpMove = 0.15f;
    /// <summary>
    /// Squared distance to the player, written by TurtleSquadManager and used only for its sort.
    /// </summary>
    public float DistanceToPlayer;
    public TurtleSquad SquadToFollow;
    public float FollowSpeedFactor;
    /// <summary>
    /// The four rotations below are static and shared by all squads, so only the first Initialize
    /// builds them.
    /// </summary>
    private static bool s_quaternionInitialized;
    private static Quaternion s_right;
    private static Quaternion s_left;
    private static Quaternion s_right45;
    private static Quaternion s_left45;
    /// <summary>
    /// Index of the line now facing the enemy. It counts down as lines die, and a value below zero
    /// means every line is gone.
    /// </summary>
    private int m_currentLine;
    private float m_speed;
    private Squad m_squad;
    /// <summary>
    /// Steering point on the ground plane (y is 0), rebuilt each frame by UpdateTargetPosition.
    /// </summary>
    private Vector3 m_targetPosition;
    private Vector3 m_oldDirection;
    private TurtleSquadState m_state;
    /// <summary>
    /// Seconds spent in the current state; SetState resets it, so every timed check in UpdateStates
    /// measures from entry.
    /// </summary>
    private float m_stateTime;
    /// <summary>
    /// Looked up by name on first use in BackToDefense, then cached.
    /// </summary>
    private GameObject m_areaToDefend;
    private NavMeshPath m_path;
    /// <summary>
    /// One placeholder per unit, in the same order as m_squad.Units, because Update pairs them by
    /// index.
    /// </summary>
    private readonly List<GameObject> m_fakeTurtles = new List<GameObject>();
    private float m_timeToCloseDoor;
    private bool m_canBackToDefense;
    private bool m_stopToShoot;

    public enum TurtleSquadState
    {
        /// <summary>
        /// This is the enum's default value, so a squad starts out Waiting until a target appears.
        /// </summary>
        Waiting,
        Moving,
        DoorOpen,
        DestroyingLine,
        BackToDefense
    }

    /// <summary>
    /// Squad propriétaire du Turtle à controller
    /// </summary>
    public Squad Squad
    {
        get { return m_squad; }
    }

    public TurtleSquadState State
    {
        get { return m_state; }
    }

    public void Initialize(Vector3 position, Squad squad, List<Vector3> positions)
    {
        if (!s_quaternionInitialized)
        {
            s_quaternionInitialized = true;
            s_right = Quaternion.AngleAxis(90, Vector3.up);
            s_left = Quaternion.AngleAxis(-90, Vector3.up);
            s_right45 = Quaternion.AngleAxis(45, Vector3.up);
            s_left45 = Quaternion.AngleAxis(-45, Vector3.up);
        }

        m_squad = squad;
        m_squad.SquadContainer.transform.position = position;

        int i = 0;
        foreach (Unit unit in m_squad.Units)
        {
            // Every unit overwrites these four settings, so the values of the last unit in the
            // list are kept. Example: SpeedSlow 8 with a speedup of 25 percent gives 8 × 1.25 =
            // 10.
            m_speed = ((Turtle)unit).TurtleMono.SpeedSlow * (1 + GlobalsVariables.TurtleSpeedupPercent/100.0f);
            m_timeToCloseDoor = ((Turtle)unit).TurtleMono.TimeToCloseDoor;
            m_canBackToDefense = ((Turtle)unit).TurtleMono.CanBackToDefense;
            m_stopToShoot = ((Turtle)unit).TurtleMono.StopToShoot;
            // positions must hold at least one offset per unit. Each placeholder is parented to
            // the container, so it moves whenever the container moves.
            GameObject test = GameObjectExtension.Instantiate("FakeTurtle", squad.SquadContainer.transform.position + positions[i++], Quaternion.identity);
            test.transform.parent = squad.SquadContainer.transform;
            m_fakeTurtles.Add(test);
        }

        Squad squad2 = SoldiersManager.Instance.GetSquad(0, 0);

        m_targetPosition = squad.SquadContainer.transform.position;

        m_currentLine = (int)Mathf.Sqrt(m_squad.Units.Count) - 1;
        m_path = new NavMeshPath();
    }

    public Turtle GetFirstLineOpened()
    {
        foreach (var item in m_squad.Units)
        {
            Turtle turtle = (Turtle)item;

            if (turtle.IsOpenDoor)
                return turtle;
        }

        return null;
    }

    private void Update()
    {
        // A squad that cannot return to defense always has a target, namely the player squad.
        if (!m_canBackToDefense && m_squad.TargetSquad == null)
        {
            // Start moving to the player if he can not defend
            m_squad.TargetSquad = SoldiersManager.Instance.GetSquad(0, 0);
        }

        // Waiting and DoorOpen are excluded so that an idle or shooting squad keeps its state;
        // BackToDefense is excluded so its timer is not reset every frame.
        if (m_canBackToDefense && 
            m_squad.TargetSquad == null &&
            State != TurtleSquadState.BackToDefense &&
            State != TurtleSquadState.Waiting &&
            State != TurtleSquadState.DoorOpen)
        {
            // Go back to the defended area when there is no target
            SetState(TurtleSquadState.BackToDefense);
        }

        m_stateTime += Time.deltaTime;

        UpdateStates();

        // In these two states the squad does not move, turn or check its lines.
        if (State == TurtleSquadState.DestroyingLine ||
            State == TurtleSquadState.Waiting)
            return;

        CheckLife();

        UpdateTargetPosition();

        Vector3 target = m_targetPosition;

        Vector3 direction = target - transform.position;
        direction.y = 0;

        float myAngle = transform.localRotation.eulerAngles.y * Mathf.Deg2Rad;
        // Converts the XZ direction into a Unity yaw. For example, +z gives atan2(−1, 0) + π/2 =
        // 0, and +x gives 0 + π/2 = 90°.
        float wantedAngle = Mathf.Atan2(-direction.z, direction.x) + Mathf.PI / 2;
        float distanceAngle = GenericTool.GetDistanceAngle(myAngle, wantedAngle);

        float keepDirectionFactor = 0;
        keepDirectionFactor = 0;
        float distance = direction.magnitude;

        // The direction is normalised and then scaled back to the full distance, so below it still
        // measures the remaining gap.
        direction /= distance;
        direction += m_oldDirection * keepDirectionFactor;
        direction.Normalize();
        direction *= distance;

        if (distance >= 0.001f)
        {
            var speed = m_speed;

            if (SquadToFollow != null)
            {
                speed *= FollowSpeedFactor;
                // A follower stops entirely while it is within 20 units of the squad it follows.
                if (Vector3.Distance(transform.position, SquadToFollow.transform.position) < 20)
                {
                    speed = 0;
                }
            }

            float speedInUnit = speed * Time.deltaTime;
            // The step is compared in squared XZ distance. At speed 10 and a frame of 0.02 s the
            // step is 0.2, so at a distance of 5 the container moves 0.2 / 5 = 4% of the gap;
            // inside 0.2 it snaps onto the target.
            if (GenericTool.GetDistanceWithoutYSq(target, transform.position) > speedInUnit * speedInUnit)
            {
                float factor = speedInUnit / distance;

                m_squad.SquadContainer.transform.position = (new Vector3(m_squad.SquadContainer.transform.position.x + factor * direction.x,
                                                                         0,
                                                                         m_squad.SquadContainer.transform.position.z + factor * direction.z));
            }
            else
            {
                m_squad.SquadContainer.transform.position = (new Vector3(target.x,
                                                                         0,
                                                                         target.z));
            }
        }

        // The units are never moved directly; each one is sent to its placeholder, which moved
        // with the container above.
        int index = 0;
        foreach (Unit unit in m_squad.Units)
        {
            Vector3 worldPosition = m_fakeTurtles[index++].transform.position;
            unit.SetDestination(ref worldPosition);
        }

        if (State == TurtleSquadState.DoorOpen &&
            m_stopToShoot)
        {
            // While the doors are open, the squad turns toward the player's first unit instead of
            // toward its path.
            direction = SoldiersManager.Instance.GetSquad(0, 0).FirstUnit.Position - transform.position;
            direction.y = 0;
            wantedAngle = Mathf.Atan2(-direction.z, direction.x) + Mathf.PI / 2;
            distanceAngle = GenericTool.GetDistanceAngle(myAngle, wantedAngle);
        }

        // Turn rate in radians per second, slowed while the doors are open. At 0.02 s per frame,
        // 2.5 allows 0.05 rad per frame.
        float speedCoeff = 2.5f;
        if (State == TurtleSquadState.DoorOpen)
        {
            speedCoeff = 0.8f;
        }
        float maxRotation = speedCoeff * Time.deltaTime;
        // If the remaining angle fits in this frame's allowance, the yaw snaps to the wanted
        // angle; otherwise it turns by exactly the allowance.
        if (Mathf.Abs(distanceAngle) <= maxRotation)
        {
            transform.eulerAngles = (new Vector3(transform.eulerAngles.x,
                                             wantedAngle * Mathf.Rad2Deg,
                                             transform.eulerAngles.z));
        }
        else
        {
            transform.eulerAngles = (new Vector3(transform.eulerAngles.x,
                                             (myAngle + maxRotation * -Mathf.Sign(distanceAngle)) * Mathf.Rad2Deg,
                                             transform.eulerAngles.z));
        }

        m_oldDirection = direction;
    }

    private void UpdateStates()
    {
        if (State == TurtleSquadState.Moving)
        {
            // Only the squad leading the queue opens its doors, and only after at least 6 s of
            // moving, so that a squad just out of DoorOpen or DestroyingLine keeps advancing for a
            // while.
            if (SquadToFollow == null && m_stateTime >= 6)
            {
                if (m_squad.TargetSquad == null)
                    return;
                bool isDistanceToTarget = Vector3.Distance(m_squad.TargetSquad.CenterOfMass, transform.position) < 30;
                if (isDistanceToTarget)
                {
                    SetState(TurtleSquadState.DoorOpen);

                    foreach (Unit unit in m_squad.Units)
                    {
                        // Only the exposed line opens its doors; the lines behind it stay closed.
                        if (((Turtle)unit).Line.IndexLine == m_currentLine)
                        {
                            ((Turtle)unit).OpenDoor();
                        }
                    }
                }
            }

            return;
        }

        if (State == TurtleSquadState.DoorOpen)
        {
            // The doors stay open for the turtle-configured time, then the same line closes and
            // the squad resumes moving.
            if (m_stateTime >= m_timeToCloseDoor)
            {
                SetState(TurtleSquadState.Moving);
                
                foreach (Unit unit in m_squad.Units)
                {
                    if (((Turtle)unit).Line.IndexLine == m_currentLine)
                    {
                        ((Turtle)unit).CloseDoor();
                    }
                }
            }

            return;
        }

        if (State == TurtleSquadState.DestroyingLine)
        {
            // A 0.8 s pause lets the killed line play out. After that the squad is destroyed if no
            // line remains, otherwise it moves on with the next line.
            if (m_stateTime >= .8f)
            {
                if (m_currentLine < 0)
                {
                    // The unit list is emptied before the object is destroyed.
                    Squad.Units.Clear();
                    Destroy(gameObject);
                }
                else
                {
                    SetState(TurtleSquadState.Moving);
                }
            }

            return;
        }

        if( State == TurtleSquadState.BackToDefense )
        {
            if(m_areaToDefend == null )
                m_areaToDefend = GameObject.Find( m_squad.FirstUnit.AreaToDefend );
            
            // Reaching within 5 units of the defended area puts the squad back into Waiting.
            bool isDistanceToTarget = Vector3.Distance(m_areaToDefend.transform.position, transform.position) < 5;
            if (isDistanceToTarget)
            {
                SetState(TurtleSquadState.Waiting);
            }

            return;
        }

        if(State == TurtleSquadState.Waiting )
        {
            // Waiting ends as soon as a target squad is assigned.
            if( m_squad.TargetSquad != null )
            {
                SetState(TurtleSquadState.Moving);
                return;
            }
        }
    }

    private void CheckLife()
    {
        // The line survives while any unit in it has life above zero. If no unit carries this line
        // index, the loop falls through and the line is treated as dead.
        foreach (Unit unit in m_squad.Units)
        {
            if (((Turtle)unit).Line.IndexLine == m_currentLine &&
                unit.Life > 0)
                return;
        }

        foreach (Unit unit in m_squad.Units)
        {
            // The dead line's units are killed, the others play a surprise animation, and every
            // unit is stopped.
            if (((Turtle)unit).Line.IndexLine == m_currentLine)
            {
                ((Turtle)unit).WaitLineKilled = false;
                ((Turtle)unit).Kill(true);
            }
            else
            {
                ((Turtle)unit).SurpriseAnimation();
            }

            unit.Stop();
        }

        --m_currentLine;

        // Entering DestroyingLine freezes movement for 0.8 s (see UpdateStates).
        SetState(TurtleSquadState.DestroyingLine);
    }

    public bool IsDead()
    {
        // Returns true when every unit is dead, and also when the list is empty.
        foreach( Turtle t in Squad.Units )
        {
            if (!t.IsDead)
            {
                return false;
            }
        }

        return true;
    }

    private void UpdateTargetPosition()
    {
        Squad squad = m_squad.TargetSquad;

        // The sources are checked in order and later ones override earlier ones: the target's
        // first unit (or the world origin when there is no target), then the followed squad's
        // centre of mass, then the squad's own position while shooting with doors open, then the
        // defended area.
        Vector3 target = Vector3.zero;

        if (squad != null && squad.Count != 0)
        {
            target = squad.FirstUnit.Position;
        }

        if (SquadToFollow != null)
        {
            target = SquadToFollow.Squad.CenterOfMass;
        }

        if (State == TurtleSquadState.DoorOpen &&
           m_stopToShoot)
        {
            target = transform.position;
        }

        if (State == TurtleSquadState.BackToDefense)
        {
            target = m_areaToDefend.transform.position;
        }

        Vector3 direction = target - transform.position;
        direction.y = 0;
        float distance = direction.magnitude;

        float speed = m_speed * 1;
        if (SquadToFollow != null)
        {
            speed *= FollowSpeedFactor;
            if (Vector3.Distance(transform.position, SquadToFollow.transform.position) < 20)
            {
                speed = 0;
            }
        }

        float speedInUnit = speed * Time.deltaTime;
        // This advances the previous steering point, not the squad position, by one frame's step
        // toward the target, or snaps it onto the target when it is close.
        if (GenericTool.GetDistanceWithoutYSq(target, transform.position) > speedInUnit * speedInUnit)
        {
            float factor = speedInUnit / distance;

            m_targetPosition = (new Vector3(m_targetPosition.x + factor * direction.x,
                                            0,
                                            m_targetPosition.z + factor * direction.z));
        }
        else
        {
            m_targetPosition = (new Vector3(target.x,
                                            0,
                                            target.z));
        }

        m_path.ClearCorners();
        bool calculatePath = NavMesh.CalculatePath(transform.position, target, SoldiersManager.NavmeshPassableMask, m_path);

        // If the path calculation returns false while the status still reads complete, the stepped
        // point is kept and wall avoidance is skipped.
        if (m_path.status == NavMeshPathStatus.PathComplete && !calculatePath)
        {
            return;
        }

        if (calculatePath)
        {
            // corners[0] is the start point, so corners[1] is the next waypoint to head for.
            if (m_path.corners.Length >= 2)
            {
                m_targetPosition = m_path.corners[1];
            }
        }

        direction = m_targetPosition - transform.position;

        Vector3 baseDirection = direction;

        bool l_isWalkableRight = false;
        bool l_isWalkableLeft = false;

        // Length before any wall push; the final point keeps this distance and only the direction
        // is changed.
        float coef = direction.magnitude;

        float distanceWall;

        Vector3 l_dirRight = s_right * direction;
        l_dirRight.Normalize();

        Vector3 l_dirLeft = s_left * direction;
        l_dirLeft.Normalize();

        RaycastHit hit;
        Vector3 pos = transform.position;

        Ray ray = new Ray(pos, l_dirRight);

        // Walls are detected only on the "Not Walkable" layer.
        int mask = 1 << LayerMask.NameToLayer("Not Walkable");
        if (Physics.Raycast(ray, out hit, DistanceFromWalls, mask))
        {
            l_isWalkableRight = true;

            Debug.DrawLine(pos, pos + l_dirRight * DistanceFromWalls, Color.green, DistanceFromWalls);

            // The push grows as the wall gets closer. A hit at 4 units gives (12 − 4) × −1 = −8,
            // which adds 8 units of direction away from that side.
            distanceWall = DistanceFromWalls - hit.distance;

            distanceWall *= PushCoef;

            Debug.DrawLine(pos, pos + l_dirRight * distanceWall, Color.red, distanceWall);

            direction += l_dirRight * distanceWall;

            direction.y = 0;
        }
        else
        {
            Vector3 l_dir45 = s_right45 * direction;
            l_dir45.Normalize();

            ray = new Ray(pos, l_dir45);

            if (Physics.Raycast(ray, out hit, DistanceFromWalls, mask))
            {
                l_isWalkableRight = true;

                Debug.DrawLine(pos, pos + l_dir45 * DistanceFromWalls, Color.green, DistanceFromWalls);

                distanceWall = DistanceFromWalls - hit.distance;

                distanceWall *= PushCoef;

                Debug.DrawLine(pos, pos + l_dirRight * distanceWall, Color.red, distanceWall);

                direction += l_dirRight * distanceWall;

                direction.y = 0;
            }
            else
            {
                Debug.DrawLine(pos, pos + l_dir45 * DistanceFromWalls, Color.black, DistanceFromWalls);
            }
        }

        ray = new Ray(pos, l_dirLeft);

        if (Physics.Raycast(ray, out hit, DistanceFromWalls, mask))
        {
            l_isWalkableLeft = true;

            Debug.DrawLine(pos, pos + l_dirLeft * DistanceFromWalls, Color.blue, DistanceFromWalls);

            distanceWall = DistanceFromWalls - hit.distance;

            distanceWall *= PushCoef;

            Debug.DrawLine(pos, pos + l_dirLeft * distanceWall, Color.cyan, distanceWall);

            direction += l_dirLeft * distanceWall;

            direction.y = 0;
        }
        else
        {
            Vector3 l_dirLeft45 = s_left45 * direction;
            l_dirLeft45.Normalize();

            ray = new Ray(pos, l_dirLeft45);

            if (Physics.Raycast(ray, out hit, DistanceFromWalls, mask))
            {
                l_isWalkableLeft = true;

                Debug.DrawLine(pos, pos + l_dirLeft45 * DistanceFromWalls, Color.blue, DistanceFromWalls);

                distanceWall = DistanceFromWalls - hit.distance;

                distanceWall *= PushCoef;

                Debug.DrawLine(pos, pos + l_dirLeft * distanceWall, Color.cyan, distanceWall);

                direction += l_dirLeft * distanceWall;

                direction.y = 0;
            }

            Debug.DrawLine(pos, pos + l_dirLeft45 * DistanceFromWalls, Color.black, DistanceFromWalls);
        }

        direction = Vector3.Lerp(direction, direction, LerpMove * 0.02f);
        Debug.DrawLine(pos,
            pos + direction);

        // When both sides hit walls, the pushes are discarded and the unpushed direction is used,
        // so the squad keeps its heading in a narrow passage.
        if (l_isWalkableRight && l_isWalkableLeft)
        {
            direction = baseDirection;
        }

        direction.Normalize();
        m_targetPosition = transform.position + (direction * coef);
    }

    private void SetState(TurtleSquadState state)
    {
        // Every state change goes through here so that m_stateTime restarts at 0.
        m_state = state;
        m_stateTime = 0;
    }
}
