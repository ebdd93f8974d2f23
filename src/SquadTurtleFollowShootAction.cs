/*
 * Runs a squad's turtles through a door-open, shoot, door-close cycle while a wrapped
 * follow-player node moves the squad and a SquadTurtleCheckLifeLine handles forced unit deaths.
 * Each update rebuilds the list of active units, does one-time setup, ticks movement, and shares
 * one target across the last NumberUnitShooting active units. It then steps the per-unit state
 * machine of those units on the current line. When a forced kill ends, movement drops to None and
 * those shooters go to CloseDoorWait. The node succeeds once every active unit waits in OpenDoor
 * with no target.
 */
using System;
using System.Collections.Generic;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadTurtleFollowShootAction : BehaviorNode, IInableBehavior
{
    /// <summary>
    /// Count taken from the end of the active list as shooters; it also sets the starting line
    /// index plus one and the checker's units per line.
    /// </summary>
    public int NumberUnitShooting;
    public bool IsBlockingAction;

    /// <summary>
    /// Per-unit shoot state and the absolute Time.time at which it may advance.
    /// </summary>
    private class UnitInfo
    {
        public StateShoot m_stateShoot;
        public float m_stateTimer;

        public UnitInfo(StateShoot stateShoot)
        {
            m_stateShoot = stateShoot;
            m_stateTimer = 0;
        }
    }

    public bool Move1RotateAllSquad = true;
    public float Move2NormalSpeed = 10f;
    public float Move3FollowSpeed = 2f;
    public float Move4WaitDuration = 2f;
    public float Move5FollowDuration = 3f;
    public float Move6WaitDeathDuration = 1.5f;
    public float Move7LineRepositionSpeed = 0.2f;

    public float UnitDeathFrequency = 0.3f;

    public float Shoot1Duration = 5f;
    public float Shoot2WaitDuration = 2f;
    public float Shoot3OpenDoorWaitDuration = 5f;
    public float Shoot4CloseDoorWaitDuration = 2f;

    /// <summary>
    /// Line whose turtles may act this tick, matched against turtle.Line.IndexLine; it starts at
    /// NumberUnitShooting - 1 and only counts down.
    /// </summary>
    private int indexline = 0;

    private bool m_initialized = false;
    /// <summary>
    /// Recomputed each tick by FindTargetToShoot; OpenDoor and Shoot act only when it is true.
    /// </summary>
    private bool TargetLineFound = false;
    /// <summary>
    /// Rebuilt every tick from units not marked Inactive, in Squad.Units order.
    /// </summary>
    private List<Unit> m_unitsAlive = new List<Unit>();
    /// <summary>
    /// Filled once at setup, so only units active then have entries; the indexer lookups below
    /// expect every active unit to be present and throw KeyNotFoundException otherwise.
    /// </summary>
    private Dictionary<Unit, UnitInfo> m_stateShootByUnit = new Dictionary<Unit, UnitInfo>();
    private SquadTurtleFollowPlayerAction m_squadFollowPlayerAction;
    private SquadTurtleCheckLifeLine m_squadTurtleCheckLifeLine;


    private enum StateShoot
    {
        None,
        OpenDoor,
        OpenDoorWait,
        Shoot,
        ShootWait,
        CloseDoor,
        CloseDoorWait
    }

    /// <summary>
    /// Runs before any object initializer, so the wrapped nodes are built from field defaults
    /// (NumberUnitShooting still 0); InitializeStateShootUnit copies the configured values later.
    /// </summary>
    public SquadTurtleFollowShootAction()
    {
        m_squadTurtleCheckLifeLine = new SquadTurtleCheckLifeLine(NumberUnitShooting, UnitDeathFrequency);
        m_squadFollowPlayerAction = new SquadTurtleFollowPlayerAction(IsBlockingAction,
                                                     Move1RotateAllSquad,
                                                     Move2NormalSpeed,
                                                     Move3FollowSpeed,
                                                     Move4WaitDuration,
                                                     Move5FollowDuration,
                                                     Move7LineRepositionSpeed,
                                                     Move6WaitDeathDuration
                                                     );
    }

    public override UnityEngine.Vector2 EditorSize
    {
        get
        {
            return new UnityEngine.Vector2(280f, 240f);
        }
    }

    /// <summary>
    /// Pushes the current settings into both wrapped nodes, gives each active unit an OpenDoor
    /// state, turns on the squad's ForceKillUnits and runs the checker once. Add throws on a
    /// duplicate unit, so this must run once per instance, which m_initialized ensures.
    /// </summary>
    private void InitializeStateShootUnit(Squad squad)
    {
        m_squadFollowPlayerAction.IsBlockingAction = IsBlockingAction;
        m_squadFollowPlayerAction.RotateAllSquad = Move1RotateAllSquad;
        m_squadFollowPlayerAction.NormalSpeed = Move2NormalSpeed;
        m_squadFollowPlayerAction.FollowSpeed = Move3FollowSpeed;
        m_squadFollowPlayerAction.WaitDuration = Move4WaitDuration;
        m_squadFollowPlayerAction.FollowDuration = Move5FollowDuration;
        m_squadFollowPlayerAction.WaitDeathDuration = Move6WaitDeathDuration;
        m_squadFollowPlayerAction.RepositionSpeed = Move7LineRepositionSpeed;

        m_squadTurtleCheckLifeLine.NumberUnitPerLine = NumberUnitShooting;
        m_squadTurtleCheckLifeLine.DeathFrequency = UnitDeathFrequency;

        foreach (Unit unit in m_unitsAlive)
        {
            m_stateShootByUnit.Add(unit, new UnitInfo(StateShoot.OpenDoor));
        }
       (BehaviorNode.CurrentOwner as Squad).ForceKillUnits = true;

       m_squadTurtleCheckLifeLine.Update(squad, m_unitsAlive);

    }


    protected override NodeState UpdateInternal()
    {
        Squad squad = BehaviorNode.CurrentOwner as Squad;

        // Built before setup so the first setup sees this tick's active units.
        m_unitsAlive.Clear();
        foreach (Unit unit in squad.Units)
        {
            if (!unit.Inactive)
            {
                m_unitsAlive.Add(unit);
            }
        }

        if (!m_initialized)
        {
            InitializeStateShootUnit(squad);
            m_initialized = true;

            // With NumberUnitShooting 3, the first acting line is 2.
            indexline = NumberUnitShooting - 1;
        }

        // Movement runs before targeting and the kill check on every update.
        m_squadFollowPlayerAction.Update();

        FindTargetToShoot(squad);

        // Read before the checker update: a change from true to false means the checker ended a
        // forced kill during this call.
        bool wasForceKilling = squad.ForceKillUnits;
        //KILL
        m_squadTurtleCheckLifeLine.Update(squad, m_unitsAlive);

        bool unitKilled = false;
        if (wasForceKilling && !squad.ForceKillUnits)
        {
            m_squadFollowPlayerAction.SetStateMovement(SquadTurtleFollowPlayerAction.StateMovement.None);
            unitKilled = true;
        }

        int numberOfUnitsInLine = 0;
        // Only the tail indices count: 7 active units with 3 shooters visit 6, 5 and 4.
        for (int indexUnit = (m_unitsAlive.Count - 1); indexUnit >= 0; indexUnit--)
        {
            if (indexUnit >= (m_unitsAlive.Count - NumberUnitShooting))
            {
                Turtle turtle = m_unitsAlive[indexUnit] as Turtle;
                if (turtle == null)
                {
                    continue;
                }

                if (indexline == turtle.Line.IndexLine)
                {
                    numberOfUnitsInLine++;
                    UnitInfo info;
                    //get current shoot state        
                    if (m_stateShootByUnit.TryGetValue(m_unitsAlive[indexUnit], out info))
                    {
                        // A follower squad's turtles shut an open door and restart at OpenDoor;
                        // the state CloseDoor sets is overwritten right after.
                        if (turtle.ForceFollower)
                        {
                            if (turtle.IsOpenDoor)
                            {
                                CloseDoor(turtle);
                            }
                            info.m_stateShoot = StateShoot.OpenDoor;
                            info.m_stateTimer = 0f;
                            continue;
                        }
                        else if (unitKilled)
                        {
                            info.m_stateShoot = StateShoot.CloseDoorWait;
                            info.m_stateTimer = UnityEngine.Time.time + Shoot4CloseDoorWaitDuration;
                            continue;
                        }

                        switch (info.m_stateShoot)
                        {
                            case StateShoot.OpenDoor:
                                {
                                    OpenDoor(turtle, squad);
                                    break;
                                }

                            case StateShoot.OpenDoorWait:
                                {
                                    OpenDoorWait(turtle);
                                    break;
                                }

                            case StateShoot.Shoot:
                                {
                                    Shoot(turtle);
                                    break;
                                }

                            case StateShoot.ShootWait:
                                {
                                    ShootWait(turtle);
                                    break;
                                }

                            case StateShoot.CloseDoor:
                                {
                                    CloseDoor(turtle);
                                    break;
                                }
                            case StateShoot.CloseDoorWait:
                                {
                                    CloseDoorWait(turtle);
                                    break;
                                }
                            // None, or any other value, ends the update with Success at once,
                            // skipping the remaining units and the checks below.
                            default:
                            case StateShoot.None:
                                {
                                    return NodeState.Success;
                                }
                        }
                    }
                }

            }
        }

        // When no shooter is on the current line, the node moves to the line below, stopping at 0.
        if (numberOfUnitsInLine == 0 && indexline > 0)
        {
            indexline--;
        }

        int nbUnitWithoutTarget = 0;
        foreach (Unit unit in m_unitsAlive)
        {
            if (m_stateShootByUnit[unit].m_stateShoot == StateShoot.OpenDoor && unit.Target == null)
            {
                nbUnitWithoutTarget++;
            }
        }

        // Also true when no unit is active, since 0 >= 0.
        if (nbUnitWithoutTarget >= m_unitsAlive.Count)
        {
            return NodeState.Success;
        }

        return NodeState.Running;
    }

    /// <summary>
    /// Picks one target from the shooters and hands it to all of them. The loop runs downward and
    /// the last hit wins, so with targets null, A, B at indices 6, 5, 4 the shared target is B.
    /// </summary>
    private void FindTargetToShoot(Squad squad)
    {
        TargetLineFound = false;
        Unit targetSquad = null;

        //SEARCH FOR A TARGET
        for (int indexUnit = (m_unitsAlive.Count - 1); indexUnit >= 0; indexUnit--)
        {
            if (indexUnit >= (m_unitsAlive.Count - NumberUnitShooting))
            {
                Turtle turtle = m_unitsAlive[indexUnit] as Turtle;
                if (turtle == null)
                {
                    continue;
                }

                if (turtle.Target != null)
                {
                    targetSquad = turtle.Target;
                    TargetLineFound = true;
                }
            }
        }

        //ASSIGN THE FOUND TARGET TO ALL UNITS ON THE CURRENT LINE
        if (TargetLineFound)
        {
            for (int indexUnit = (m_unitsAlive.Count - 1); indexUnit >= 0; indexUnit--)
            {
                if (indexUnit >= (m_unitsAlive.Count - NumberUnitShooting))
                {
                    Turtle turtle = m_unitsAlive[indexUnit] as Turtle;
                    if (turtle == null)
                    {
                        continue;
                    }

                    turtle.Target = targetSquad;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing without a target; with one it starts a door animation of random length between
    /// the turtle's min and max, plays the opening sound and arms the OpenDoorWait deadline.
    /// </summary>
    private void OpenDoor(Turtle turtle, Squad squad)
    {
        if (TargetLineFound)
        {
            turtle.IsOpenDoor = true;
            turtle.Animations.Add(new TurtleDoorAnimation(true, UnityEngine.Random.Range(turtle.TurtleMono.TurtleDoorAnimationOpenDurationMin,
                                                                                           turtle.TurtleMono.TurtleDoorAnimationOpenDurationMax),
                                                            turtle.TurtleMono.TurtleDoorAnimationCurve));

            AudioController.Play("Fol_Veh_Turtle_Door_Opening");

            m_stateShootByUnit[turtle].m_stateShoot = StateShoot.OpenDoorWait;
            m_stateShootByUnit[turtle].m_stateTimer = UnityEngine.Time.time + Shoot3OpenDoorWaitDuration;
        }
    }

    /// <summary>
    /// With defaults a full cycle takes about 5 s door wait, 5 s shooting, 2 s shoot wait and 2 s
    /// close wait, plus tick granularity.
    /// </summary>
    private void OpenDoorWait(Turtle turtle)
    {
        float openDoorWaitTimer = m_stateShootByUnit[turtle].m_stateTimer;
        if (UnityEngine.Time.time > openDoorWaitTimer)
        {
            m_stateShootByUnit[turtle].m_stateShoot = StateShoot.Shoot;
            m_stateShootByUnit[turtle].m_stateTimer = UnityEngine.Time.time + Shoot1Duration;
        }
    }

    /// <summary>
    /// Fires every tick inside the window; losing the target ends the window early.
    /// </summary>
    private void Shoot(Turtle turtle)
    {
        float shootTimer = m_stateShootByUnit[turtle].m_stateTimer;

        if (UnityEngine.Time.time < shootTimer && TargetLineFound)
        {
            turtle.Shoot();
        }
        else
        {
            m_stateShootByUnit[turtle].m_stateShoot = StateShoot.ShootWait;
            m_stateShootByUnit[turtle].m_stateTimer = UnityEngine.Time.time + Shoot2WaitDuration;
        }
    }

    private void ShootWait(Turtle turtle)
    {
        float shootWaitTimer = m_stateShootByUnit[turtle].m_stateTimer;

        if (UnityEngine.Time.time > shootWaitTimer)
        {
            m_stateShootByUnit[turtle].m_stateShoot = StateShoot.CloseDoor;
            // Zero makes CloseDoor act on its first call.
            m_stateShootByUnit[turtle].m_stateTimer = 0;
        }
    }

    /// <summary>
    /// Closes once its timer has passed; coming from ShootWait the timer is 0, so the door closes
    /// at once.
    /// </summary>
    private void CloseDoor(Turtle turtle)
    {
        float closeTimer = m_stateShootByUnit[turtle].m_stateTimer;

        if (UnityEngine.Time.time > closeTimer)
        {
            turtle.IsOpenDoor = false;
            turtle.Animations.Add(new TurtleDoorAnimation(false, turtle.TurtleMono.TurtleDoorAnimationCloseDuration, null));
            AudioController.Play("Fol_Veh_Turtle_Door_Closing");

            m_stateShootByUnit[turtle].m_stateShoot = StateShoot.CloseDoorWait;
            m_stateShootByUnit[turtle].m_stateTimer = UnityEngine.Time.time + Shoot4CloseDoorWaitDuration;
        }
    }

    private void CloseDoorWait(Turtle turtle)
    {
        float closeWaitTimer = m_stateShootByUnit[turtle].m_stateTimer;

        if (UnityEngine.Time.time > closeWaitTimer)
        {
            m_stateShootByUnit[turtle].m_stateShoot = StateShoot.OpenDoor;
            m_stateShootByUnit[turtle].m_stateTimer = 0;
        }
    }

    /// <summary>
    /// Empty, so initialization, line index and per-unit states survive a reset.
    /// </summary>
    public override void Reset()
    {
    }

    /// <summary>
    /// The copy's constructor builds fresh wrapped nodes from defaults; the copied settings reach
    /// them at its first setup.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        return new SquadTurtleFollowShootAction()
        {
            IsBlockingAction = IsBlockingAction,
            Move1RotateAllSquad = Move1RotateAllSquad,
            Move2NormalSpeed = Move2NormalSpeed,
            Move3FollowSpeed = Move3FollowSpeed,
            Move4WaitDuration = Move4WaitDuration,
            Move5FollowDuration = Move5FollowDuration,
            Move6WaitDeathDuration = Move6WaitDeathDuration,
            Move7LineRepositionSpeed = Move7LineRepositionSpeed,
            UnitDeathFrequency = UnitDeathFrequency,
            NumberUnitShooting = NumberUnitShooting,
            Shoot1Duration = Shoot1Duration,
            Shoot3OpenDoorWaitDuration = Shoot3OpenDoorWaitDuration,
            Shoot4CloseDoorWaitDuration = Shoot4CloseDoorWaitDuration,
            Shoot2WaitDuration = Shoot2WaitDuration
        };
    }
}
