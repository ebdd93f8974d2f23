/*
 * Drives one tank unit frame by frame through a small state machine held in m_animationState.
 * SetDestination plans a NavMesh path and enters PrepareMoving, where the hull turns toward the
 * first waypoint; Moving then follows the waypoints. Shoot enters Aiming, where the turret turns
 * toward a stored point, then Shooting, which fires a pooled shell along a Bezier arc. Short-lived
 * entries in the Animations list act as timers: each phase waits until GetAnimation returns null
 * for its delay animation. FindTarget picks the nearest unobstructed unit in range and, like each
 * shot, sets m_dontMoveTimer so movement pauses for one second; InternalKill sets Death, which
 * UpdateInternal turns into Dead and finally removal from the squad.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class Tank : Unit
{
    /// <summary>
    /// Remaining distance to a waypoint, in world units, under which the end-of-move nod animation
    /// starts, once per planned path.
    /// </summary>
    private const float METERS_BEFORE_SLOWING = 5;
    /// <summary>
    /// Phases read by UpdateInternal: None and Moving share the default branch that follows
    /// waypoints, and every other value sends the frame to its own handler.
    /// </summary>
    public enum AnimationState
    {
        None,
        PrepareMoving,
        Moving,
        Aiming,
        Shooting,
        Death,
        Dead
    }

    /// <summary>
    /// Index into m_waypoints of the corner being driven to; SetDestination resets it to 0.
    /// </summary>
    private int m_currentWaypoint;
    private Assets.Code.Gameplay.AI.NavMeshPathWrapper m_path;
    /// <summary>
    /// Path corners after the starting one; null means no destination, which HasDestination and the
    /// return value of UpdateInternal report.
    /// </summary>
    private Vector3[] m_waypoints;
    /// <summary>
    /// Time before which FindTarget returns at once: 0.1 s after a normal search, 0.3 s after line
    /// of sight was blocked.
    /// </summary>
    private float m_timeNextTargetCheck;
    /// <summary>
    /// Time of the last target acquisition or shot; the waypoint-following branch waits until one
    /// second has passed since it.
    /// </summary>
    private float m_dontMoveTimer;
    private AnimationState m_animationState = AnimationState.None;
    /// <summary>
    /// Ground point captured by Shoot when aiming starts; the shell lands here even if the target
    /// moves afterwards.
    /// </summary>
    private Vector3 m_targetShoot = Vector3.zero;
    private TankMonoBehavior m_tankMonoBehavior;
    /// <summary>
    /// Buffer reused by FindTarget to flatten the units of all squads in range.
    /// </summary>
    private readonly List<Unit> m_unitsToShoot = new List<Unit>();
    /// <summary>
    /// Bezier start, end and anchor points filled by UpdateAiming and handed to the shell by
    /// ThrowBullet.
    /// </summary>
    private Shell.ShellPathInfos m_shellPathInfos = new Shell.ShellPathInfos();
    /// <summary>
    /// Set once the end-of-move nod has started, so it runs only once per SetDestination.
    /// </summary>
    private bool m_isSlowing = false;
    /// <summary>
    /// Smoke stage reached by InternalHit: 0 none, 1 first smoke, 2 second smoke.
    /// </summary>
    private int m_damageIndex;
    /// <summary>
    /// Makes the kick-off sound play only on the first SetDestination of this tank.
    /// </summary>
    private bool m_hasMoved;

    public Tank() : base() {}

    /// <summary>
    /// Spawns a tank squad at the scene object named spawnPoint, using prefab "Tank"+upgradeIndex
    /// and AI tree "TankAI"+upgradeIndex; logs an error and returns null when that object is
    /// missing.
    /// </summary>
    public static Squad Create(string spawnPoint, int upgradeIndex)
    {
        GameObject spawn = GameObject.Find(spawnPoint);
        if (spawn == null)
        {
            Debug.LogError("can't find" + spawnPoint);
            return null;
        }
        Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Tank" + upgradeIndex), 100, spawn.transform.position);
        squad.DisableShoot = true; // no auto shot
        // The spawn point name becomes the area this tank defends.
        squad.FirstUnit.AreaToDefend = spawnPoint;
        squad.AddAI("TankAI" + upgradeIndex);
        return squad;
    }
    public override float Spacing
    {
        get
        {
            return 2;
        }
    }

    public override float Radius
    {
        get 
        {
            return 3;
        }
    }

    /// <summary>
    /// True while a waypoint path is pending, including while the tank is still turning or waiting
    /// out a pause.
    /// </summary>
    public override bool HasDestination
    {
        get
        {
            return m_waypoints != null;
        }
    }

    /// <summary>
    /// The path wrapper is created only once and kept across reinitialisation, while the animation
    /// list is rebuilt with just the idle vibration. m_tankMonoBehavior must be fetched before
    /// SetMaterialColor and CylinderSize read it.
    /// </summary>
    public override void Initialize()
    {
        if (m_path == null)
            m_path = new Assets.Code.Gameplay.AI.NavMeshPathWrapper();

        Animations = new List<UnitAnimation>();
        m_tankMonoBehavior = GameObject.GetComponent<TankMonoBehavior>();
        Animations.Add(new TankVibration());
        SetMaterialColor();
        CylinderSize = m_tankMonoBehavior.CylinderSize;
    }

    /// <summary>
    /// Takes the team settings but replaces movement speed and all shot values with those tuned on
    /// the tank's own component, and forces StopToFire; m_tankMonoBehavior must already be set by
    /// Initialize or InitializePosition.
    /// </summary>
    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        m_teamInformation = new TeamInformation(teamInfos);
        m_teamInformation.SoldierSpeed = m_tankMonoBehavior.Speed;
        m_teamInformation.ShootAreaDamage = m_tankMonoBehavior.ShootAreaDamage;
        m_teamInformation.ShootDamage = m_tankMonoBehavior.ShootDamage;
        m_teamInformation.ShootRange = m_tankMonoBehavior.ShootRange;
        m_teamInformation.ShootRate = m_tankMonoBehavior.ShootRate;
        m_teamInformation.StopToFire = true;
    }

    /// <summary>
    /// Runs one frame: advances animations, then dispatches on m_animationState. Returns true while
    /// the tank is moving or holds a pending path. Returns false in the idle branch when stopped,
    /// dead, holding a target or arrived, and in Death when there is no AI tree.
    /// </summary>
    public override bool UpdateInternal(bool stopMove)
    {
        UpdateAnimations();

        // Death lasts a single frame: the death animation replaces the vibration and the AI tree,
        // if any, is stopped before the state becomes Dead.
        if (m_animationState == AnimationState.Death)
        {
            Animations.Add(new TankDeath());
			Animations.Remove(GetAnimation<TankVibration>());
            if(Squad.AITree == null)
            {
                m_animationState = AnimationState.Dead;
                return false;
            }
            Squad.AITree.Stop();
            m_animationState = AnimationState.Dead;
            return true;
        }
        else if(m_animationState == AnimationState.Dead)
        {
            // The wreck stays in its squad until the TankDeath animation finishes; then an
            // AvoidCylinder is dropped at ground level where it stood, and the unit leaves its
            // squad.
            if (GetAnimation<TankDeath>() == null)
            {
                GameObjectExtension.Instantiate("AvoidCylinder", new Vector3(Position.x, 0, Position.z), Quaternion.identity);
                Squad.Remove(this);
            }
        }
        else if (m_animationState == AnimationState.Aiming)
        {
            UpdateAiming();
        }
        else if (m_animationState == AnimationState.Shooting)
        {
            UpdateShooting();
        }
        else if (m_animationState == AnimationState.PrepareMoving)
        {
            UpdatePrepareMoving();
        }
        else
        {
            // In the idle branch nothing moves while stopped, dead or holding a target, so a tank
            // with a target keeps its path but stands still.
            if (IsDead || stopMove)
                return false;

            if (Target != null)
                return false;

            // turn back to 0
            if (m_waypoints != null && m_currentWaypoint < m_waypoints.Length)
            {
                Vector3 dest = m_waypoints[m_currentWaypoint];
                Vector3 diff = dest - Position;
                diff.y = 0;

                // eulerAngles.y lies in 0 to 360, so a turret at 358 degrees also counts as
                // off-centre, and RotateTowards brings it back by the short 2 degree path at
                // RotationSpeed degrees per second.
                if (Mathf.Abs(m_tankMonoBehavior.Turret.transform.localRotation.eulerAngles.y) > 5)
                {
                    m_tankMonoBehavior.Turret.transform.localRotation = Quaternion.RotateTowards(m_tankMonoBehavior.Turret.transform.localRotation,
                                                                                                Quaternion.identity,
                                                                                                Time.deltaTime * m_tankMonoBehavior.RotationSpeed);
                }
            }


            if (!TeamInformation.StopToFire || Target == null)
            {
                // Movement waits one second after the last target acquisition or shot, and until
                // the prepare-move delay animation has finished.
                if (m_waypoints != null && Time.time - m_dontMoveTimer >= 1 && GetAnimation<TankPrepareMoveAnimation>() == null)
                {
                    // An index past the end means the path is done, so it is dropped.
                    if (m_currentWaypoint >= m_waypoints.Length)
                    {
                        m_waypoints = null;
                        return false;
                    }

                    // Track scrolling runs on every frame of this branch, including frames spent
                    // turning in place.
                    UpdateMovingAnimation();

                    Vector3 dest = m_waypoints[m_currentWaypoint];
                    Vector3 diff = dest - Position;
                    diff.y = 0;

                    if (Mathf.Abs(m_tankMonoBehavior.Turret.transform.localRotation.eulerAngles.y) > 5)
                    {
                        m_tankMonoBehavior.Turret.transform.localRotation = Quaternion.RotateTowards(m_tankMonoBehavior.Turret.transform.localRotation,
                                                                                                    Quaternion.identity,
                                                                                                    Time.deltaTime * m_tankMonoBehavior.RotationSpeed);
                    }

                    // The hull first turns in place until the waypoint lies within 5 degrees of
                    // its forward axis; only then does it drive.
                    float angle = Mathf.Abs(GenericTool.AngleSigned(diff, GameObject.transform.rotation * Vector3.forward, Vector3.up));

                    if (angle > 5)
                    {
                        GameObject.transform.rotation = Quaternion.RotateTowards(GameObject.transform.rotation,
                                                                            Quaternion.LookRotation(diff),
                                                                            Time.deltaTime * m_tankMonoBehavior.RotationSpeed);
                    }
                    else
                    {
                        float distance = diff.magnitude;
                        // Within 5 units of a waypoint, the end-move animation starts and the
                        // turret nods forward. m_isSlowing is cleared only by SetDestination, so
                        // this fires at the first waypoint that comes this close and not again on
                        // the same path.
                        if (distance < METERS_BEFORE_SLOWING && !m_isSlowing)
                        {
                            var anim = new TankEndMoveAnimation();
                            Animations.Add(anim);

                            Quaternion turretTransform = Quaternion.Euler(10, m_tankMonoBehavior.Turret.transform.localRotation.eulerAngles.y,
                                                                          m_tankMonoBehavior.Turret.transform.localRotation.eulerAngles.z);
                            TweenRotation tw = TweenRotation.Begin(m_tankMonoBehavior.Turret, 0.3f, turretTransform);
                            // The default curve's end key is removed and keys are added, so the
                            // tween reaches the target pitch at 0.3 of its time and returns to the
                            // start by the end, giving a nod rather than a lasting tilt.
                            tw.animationCurve.RemoveKey(1);
                            tw.animationCurve.AddKey(0.3f, 1);
                            tw.animationCurve.AddKey(1f, 0);

                            m_isSlowing = true;
                        }

                        // Only the last waypoint eases in: speed is twice the remaining distance,
                        // clamped between SpeedSlow and SoldierSpeed. With 50 and 100, 30 units
                        // left gives 60, 10 left gives 50 and 60 left gives 100; intermediate
                        // waypoints use full speed.
                        float speed = Mathf.Clamp(distance * 2, m_tankMonoBehavior.SpeedSlow, TeamInformation.SoldierSpeed);

                        if(m_currentWaypoint != (m_waypoints.Length-1))
                        {
                            speed = TeamInformation.SoldierSpeed;
                        }
                        float distanceMove = speed * Time.deltaTime;

                        // If this frame's step falls short of the waypoint, the tank advances by
                        // the fraction alpha of the remaining vector: 4 units left at speed 50
                        // with a 0.02 s frame moves 1 unit, alpha 0.25. Otherwise it snaps onto
                        // the waypoint, so it never overshoots. Y is forced to 0 in both cases.
                        if (GenericTool.GetDistanceWithoutYSq(dest, Position) > distanceMove * distanceMove)
                        {
                            float alpha = distanceMove / distance;
                            Position = new Vector3(Position.x + alpha * diff.x,
                                                   0,
                                                   Position.z + alpha * diff.z);
                        }
                        else
                        {
                            Position = new Vector3(dest.x, 0, dest.z);
                            m_currentWaypoint++;
                            // After the last waypoint, the run loop is replaced by the stop and
                            // idle sounds and the path is cleared.
                            if (m_currentWaypoint >= m_waypoints.Length)
                            {
                                m_waypoints = null;
                                AudioController.Stop("Fol_Veh_Tank0" + m_tankMonoBehavior.TankLevel + "_Run_Lp");
                                AudioController.Play("Fol_Veh_Tank0" + m_tankMonoBehavior.TankLevel + "_Run_Stop");
                                AudioController.Play("Fol_Veh_Tank0" + m_tankMonoBehavior.TankLevel + "_Static_Lp");
                                return false;
                            }
                        }
                    }
                    return true;
                }
            }

        }

        // Reached by the other phases and by frames spent waiting, so a pending path still reports
        // movement.
        return m_waypoints != null;
    }

    /// <summary>
    /// Fakes track motion by scrolling the tracks' main texture along V by 10 texture units per
    /// second.
    /// </summary>
    private void UpdateMovingAnimation()
    {
        Vector2 offset = m_tankMonoBehavior.Tracks.renderer.material.GetTextureOffset("_MainTex");
        m_tankMonoBehavior.Tracks.renderer.material.SetTextureOffset("_MainTex", offset + new Vector2(0, Time.deltaTime * 10));

    }

    /// <summary>
    /// Turns the hull toward the first waypoint before driving off, straightening the turret
    /// meanwhile; nothing happens while there is no path. When aligned within 5 degrees, it leaves
    /// a track decal, starts the prepare-move delay that the Moving branch waits on, nods the
    /// turret backward and switches from the idle to the running sound loop.
    /// </summary>
    private void UpdatePrepareMoving()
    {
        if (m_waypoints == null)
            return;


        if(m_animationState == AnimationState.Dead || m_animationState == AnimationState.Death)
        {
            return;
        }

        Vector3 dest = m_waypoints[m_currentWaypoint];
        Vector3 diff = dest - Position;
        diff.y = 0;


        if (Mathf.Abs(m_tankMonoBehavior.Turret.transform.localRotation.eulerAngles.y) > 5)
        {
            m_tankMonoBehavior.Turret.transform.localRotation = Quaternion.RotateTowards(m_tankMonoBehavior.Turret.transform.localRotation,
                                                                                        Quaternion.identity,
                                                                                        Time.deltaTime * m_tankMonoBehavior.RotationSpeed);
        }

        float angle = Mathf.Abs(GenericTool.AngleSigned(diff, GameObject.transform.rotation * Vector3.forward, Vector3.up));
        if (angle > 5)
        {
            GameObject.transform.rotation = Quaternion.RotateTowards(GameObject.transform.rotation,
                                                                    Quaternion.LookRotation(diff),
                                                                    Time.deltaTime * m_tankMonoBehavior.RotationSpeed);
        }
        else
        {
           // The decal lies flat 0.1 above the tank's position, turned 90 degrees from the hull
           // yaw and scaled like the tank load effect.
           GameObject beforeTarckPrefab = GameObjectExtension.Instantiate("Feedbacks/Track", Position + new Vector3(0, 0.1f, 0), 
                Quaternion.Euler(90, GameObject.transform.rotation.eulerAngles.y - 90, 0f));
            beforeTarckPrefab.transform.localScale *= m_tankMonoBehavior.TankLoadScale;

            Animations.Add(new TankPrepareMoveAnimation()); // delay before moving

            m_animationState = AnimationState.Moving;

            Quaternion turretTransform = Quaternion.Euler(-10, m_tankMonoBehavior.Turret.transform.localRotation.eulerAngles.y, 
                                                          m_tankMonoBehavior.Turret.transform.localRotation.eulerAngles.z);
            TweenRotation tw = TweenRotation.Begin(m_tankMonoBehavior.Turret, 0.3f, turretTransform);
            tw.animationCurve.RemoveKey(1);
            tw.animationCurve.AddKey(0.3f, 1);
            tw.animationCurve.AddKey(1f, 0);

            AudioController.Play("Fol_Veh_TankGen_Run_Start_Rnd");
            AudioController.Play("Fol_Veh_Tank0" + m_tankMonoBehavior.TankLevel + "_Run_Lp");
            AudioController.Stop("Fol_Veh_Tank0" + m_tankMonoBehavior.TankLevel + "_Static_Lp");
        }
    }

    /// <summary>
    /// Turns the turret toward m_targetShoot and starts the firing sequence once it is within 5
    /// degrees. A target closer than 0.1 horizontally returns without doing anything.
    /// </summary>
    private void UpdateAiming()
    {
        if (m_animationState == AnimationState.Dead || m_animationState == AnimationState.Death)
        {
            return;
        }

        Vector3 diff = m_targetShoot - Position;
        diff.y = 0;
        float distanceTarget = diff.magnitude;

        if (distanceTarget < 0.1f)
            return;

        // The desired local turret rotation is the target direction's world angles minus the
        // hull's world angles.
        Vector3 ufoEulerAngles = m_tankMonoBehavior.transform.rotation.eulerAngles;
        Vector3 targetEulerAngles = Quaternion.LookRotation(diff).eulerAngles;
        targetEulerAngles -= ufoEulerAngles;
        // The modulo absorbs a full-turn offset: a desired yaw of -5 against a turret at 355 gives
        // 360 % 360 = 0, which counts as aligned.
        if (Mathf.Abs(targetEulerAngles.y - m_tankMonoBehavior.Turret.transform.localRotation.eulerAngles.y) % 360 > 5)
        {
            m_tankMonoBehavior.Turret.transform.localRotation = Quaternion.RotateTowards(m_tankMonoBehavior.Turret.transform.localRotation,
                                                                Quaternion.Euler(targetEulerAngles),
                                                                Time.deltaTime * m_tankMonoBehavior.RotationSpeed);

        }
        else
        {

            AudioController.Stop("Fol_Veh_TankGen_Turret_Lp");
            AudioController.Play("Fol_Veh_TankGen_Turret_Stop");
            AudioController.Play("Fight_Veh_Tank0" + m_tankMonoBehavior.TankLevel + "_Shoot");

            // The ground marker lives for the sum of the durations of the sprite's animations 0
            // and 2, after which DestroyDelay removes it.
            GameObject targetPrefab = GameObjectExtension.Instantiate("TargetTank", (m_targetShoot + new Vector3(0, 0.1f, 0)), Quaternion.identity);
            targetPrefab.AddComponent<DestroyDelay>();
            targetPrefab.GetComponent<DestroyDelay>().TimeToLive_s = targetPrefab.GetComponentInChildren<SpriteAnimable>().Animations[0].AnimDuration +
                targetPrefab.GetComponentInChildren<SpriteAnimable>().Animations[2].AnimDuration;
            targetPrefab.GetComponentInChildren<SpriteAnimable>().DefaultAnimation = "TankShoot";
            targetPrefab.GetComponentInChildren<SpriteAnimable>().enabled = true;

            // TankPrepareShootAnimation is the delay UpdateShooting waits on before the shell
            // leaves.
            Animations.Add(new TankPrepareShootAnimation());
            m_animationState = AnimationState.Shooting;
            // build parabolre thrOwBullet
            diff = m_targetShoot - Position;
            diff.y = 0;
            diff.Normalize();
            GameObject jetPrefab = GameObjectExtension.Instantiate("TankLoad", m_tankMonoBehavior.CanonPosition.position, Quaternion.Euler(30, 45, 0));
            jetPrefab.transform.localScale *= m_tankMonoBehavior.TankLoadScale;
            jetPrefab.transform.parent = m_tankMonoBehavior.CanonPosition;

            // The arc starts 2 units ahead of the tank and 3 plus HeightShoot above it, and rises
            // through an anchor 5 units further on and 2 higher. It comes down on the target
            // through an anchor 1 unit back toward the tank and 8 up.
            m_shellPathInfos.PositionStart = Position + diff * 2f + new Vector3(0, 3 + m_tankMonoBehavior.HeightShoot, 0);
            m_shellPathInfos.AnchorStart = m_shellPathInfos.PositionStart + diff * 5 + new Vector3(0, 2, 0);
            m_shellPathInfos.PositionEnd = m_targetShoot;
            m_shellPathInfos.AnchorEnd = m_shellPathInfos.PositionEnd - diff + new Vector3(0, 8, 0);


            { // sfx
                // Places about one marker per unit of distance: with distanceTarget 10.5, the loop
                // runs i from 1 to 10 and samples the curve at i / 10.5, from roughly 0.095 to
                // 0.952, leaving out both ends.
                float count = distanceTarget;
                for (int i = 1; i < count; ++i)
                {
                    Vector3 localPos = VectorLine.GetBezierPoint3D(ref m_shellPathInfos.PositionStart,
                        ref m_shellPathInfos.AnchorStart, ref m_shellPathInfos.PositionEnd,
                        ref m_shellPathInfos.AnchorEnd, i / count);
                    GameObjectExtension.Instantiate("Feedbacks/ShootLine", localPos, Quaternion.identity);
                }
            }

            {
                float count = distanceTarget;
                for (int i = 1; i < count; ++i)
                {
                    // diff was normalised above, so shadow marks fall on the ground every 1 unit
                    // along the straight line to the target.
                    Vector3 mid = Position + diff * i;
                    GameObjectExtension.Instantiate("Feedbacks/ShadowLine", new Vector3(mid.x, 0, mid.z), Quaternion.identity);
                }
            }
        }
    }

    /// <summary>
    /// Once the prepare-shoot delay animation is gone, the shell is fired and the tank returns to
    /// None, which resumes waypoint following after the one-second pause set by ThrowBullet.
    /// </summary>
    private void UpdateShooting()
    {
        if (m_animationState == AnimationState.Dead || m_animationState == AnimationState.Death)
        {
            return;
        }

        if (GetAnimation<TankPrepareShootAnimation>() == null)
        {
            ThrowBullet();
            m_animationState = AnimationState.None;
        }
    }

    /// <summary>
    /// Plans a path and enters PrepareMoving, but is refused while dying or dead. destination is
    /// rewritten to the last reachable corner, and the result is false when no usable path exists.
    /// </summary>
    public override bool SetDestination(ref Vector3 destination)
    {
        if (m_animationState == AnimationState.Dead || m_animationState == AnimationState.Death)
        {
            return false;
        }
        m_currentWaypoint = 0;
        m_path.ClearCorners();

        var result = true;
        // During a boss fight the NavMesh is bypassed, and the wrapper is replaced by a straight
        // two-point path from the current position.
        if (!BossGeneric.IsBossFighting)
            result = NavMesh.CalculatePath(Position, destination, SoldiersManager.NavmeshPassableMask, m_path.NavPath);
        else
        {
            result = true;
            m_path = new Assets.Code.Gameplay.AI.NavMeshPathWrapper(new[] { Position, destination }, NavMeshPathStatus.PathComplete);
        }
        if (result)
        {
            // Corner 0 is the start position, so it is skipped: corners [P, A, B] give waypoints
            // [A, B] and destination B. Fewer than two corners leave no waypoint and count as
            // failure.
            if (m_path.corners.Length >= 2)
            {
                m_waypoints = new Vector3[m_path.corners.Length - 1];
                System.Array.Copy(m_path.corners, 1, m_waypoints, 0, m_path.corners.Length - 1);
                destination = m_waypoints[m_waypoints.Length - 1];
            }
            else
            {
                m_waypoints = null;
                result = false;
            }
        }
        else
        {
            m_waypoints = null;
        }
        // Destination and the PrepareMoving state are set even on failure; with m_waypoints null,
        // UpdatePrepareMoving returns straight away.
        Destination = destination;

        m_animationState = AnimationState.PrepareMoving;
        m_isSlowing = false;
        if (!m_hasMoved)
        {
            m_hasMoved = true;
            AudioController.Play("Fol_Veh_TankGen_KickOff");
        }

        return result;
    }

    /// <summary>
    /// Drops the path only; the animation state and target are left as they are.
    /// </summary>
    public override void Stop()
    {
        m_waypoints = null;
    }

    /// <summary>
    /// Chooses the nearest unit within ShootRange among all squads passed in, at most every 0.1 s.
    /// A current target that is a leader or still alive is kept while it stays in range, and the
    /// search is skipped.
    /// </summary>
    public override void FindTarget(List<Squad> squadsInRange)
    {
        if (m_timeNextTargetCheck > Time.time)
        {
            return;
        }

        if (Target != null)
        {
            if (Target.IsLeader || !Target.IsDead)
            {
                Vector3 diff = Target.Position - Position;
                diff.y = 0;
                if (diff.sqrMagnitude < TeamInformation.ShootRange * TeamInformation.ShootRange)
                    return;
            }
        }

        m_unitsToShoot.Clear();
        for (int i = 0; i < squadsInRange.Count; ++i)
            m_unitsToShoot.AddRange(squadsInRange[i].Units);

        Target = null;

        Vector3 diffTarget = Vector3.zero;
        Vector3 toTarget = Vector3.zero;
        float closestDistSqr = float.MaxValue;

        // Null entries are skipped; distances ignore height, and squared values are compared to
        // avoid square roots.
        for (int i = 0; i < m_unitsToShoot.Count; ++i)
        {
            var unit = m_unitsToShoot[i];
            if (null == unit)
                continue;

            diffTarget = unit.Position - Position;
            diffTarget.y = 0;
            float distSqr = diffTarget.sqrMagnitude;

            if (distSqr < ((this.TeamInformation.ShootRange ) * (this.TeamInformation.ShootRange))
                && distSqr < closestDistSqr)
            {
                closestDistSqr = distSqr;
                toTarget = diffTarget;
                Target = unit;
            }
        }

        m_timeNextTargetCheck = Time.time + 0.1f;
        if (Target != null)  // check for obstables
        {
            // A ray of the target's distance against the "Not Walkable" layer drops the target
            // when something lies in between, and delays the next search by 0.3 s.
            var ray = new Ray(Position, toTarget);
            if (Physics.Raycast(ray, Mathf.Sqrt(closestDistSqr), 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                Target = null;
                m_timeNextTargetCheck = Time.time + 0.3f;
            }
        }

        // Acquiring a target holds movement for the next second.
        if (Target != null)
            m_dontMoveTimer = Time.time;
    }

    /// <summary>
    /// Stores the target's current position and starts aiming; without a target, nothing happens.
    /// </summary>
    public override void Shoot()
    {
        if (m_animationState == AnimationState.Dead || m_animationState == AnimationState.Death)
        {
            return;
        }

        if (Target != null)
        {
            m_targetShoot = Target.Position;
            m_animationState = AnimationState.Aiming;

            AudioController.Play("Fol_Veh_TankGen_Turret_Lp");
        }
    }

    /// <summary>
    /// Fires at m_targetShoot. It kicks the hull up 5 degrees and tweens it back in 0.1 s, pushes
    /// the turret 1 unit away from the target and tweens its position to Vector3.zero over 0.5 s,
    /// and tips the turret before tweening it to its yaw-only rotation. It then takes a shell from
    /// the pool and sets it up, relying on UpdateAiming having filled m_shellPathInfos.
    /// </summary>
    private void ThrowBullet()
    {
        Vector3 diff = m_targetShoot - Position;
        diff.y = 0;
        float distanceTarget = diff.magnitude;
        diff.Normalize();
        Quaternion baseTransform = GameObject.transform.rotation;
        GameObject.transform.rotation = Quaternion.Euler(5, GameObject.transform.rotation.eulerAngles.y, GameObject.transform.rotation.eulerAngles.z);
        TweenRotation.Begin(GameObject, 0.1f, baseTransform);
        m_tankMonoBehavior.Turret.transform.position = m_tankMonoBehavior.Turret.transform.position - diff;
        TweenPosition.Begin(m_tankMonoBehavior.Turret, 0.5f, Vector3.zero);
        // animation recoils
        Quaternion turretTransform = m_tankMonoBehavior.Turret.transform.localRotation;
        m_tankMonoBehavior.Turret.transform.localRotation = Quaternion.Euler(-5, m_tankMonoBehavior.Turret.transform.localRotation.eulerAngles.y,
            m_tankMonoBehavior.Turret.transform.localRotation.eulerAngles.z);
        turretTransform.eulerAngles = new Vector3(0, turretTransform.eulerAngles.y, 0);
        TweenRotation.Begin(m_tankMonoBehavior.Turret, 0.2f, turretTransform);

        Vector3 startPosition = Position + new Vector3(0, m_tankMonoBehavior.HeightShoot, 0);
        GameObject shell = PoolManager.Spawn(Resources.Load("Soldiers/Shell1") as GameObject);
        shell.transform.position = startPosition;
        shell.SetActive(true);
        shell.name = "TankBullet";
        shell.GetComponentInChildren<Renderer>().enabled = true;
        shell.GetComponent<Shell>().Target = m_targetShoot;
        shell.GetComponent<Shell>().Damage = TeamInformation.ShootDamage;
        shell.GetComponent<Shell>().AreaDamage = TeamInformation.ShootAreaDamage;
        shell.GetComponent<Shell>().PathInfos = m_shellPathInfos;
        // Lifetime is distance over BulletSpeedMax: 13 units at 65 gives 0.2 s.
        shell.GetComponent<Shell>().LifeTime = distanceTarget / m_tankMonoBehavior.BulletSpeedMax;
        shell.GetComponent<Shell>().Initialize();
        if(Squad.MacroItemInformations != null)
        {
            shell.AddComponent<MacroItemInformation>().MacroTileIndex = Squad.MacroItemInformations.MacroTileIndex;
        }
        // Clearing Target and restarting the timers makes FindTarget search again and keeps the
        // tank still for one second.
        m_dontMoveTimer = Time.time;
        Target = null;
        ShootTimer = TeamInformation.ShootRate;
    }

    /// <summary>
    /// Paints the model, turret and optional tube with the player colour in _MyColor and the enemy
    /// colour in _TheirColor.
    /// </summary>
    protected void SetMaterialColor()
    {
        m_tankMonoBehavior.TankModel.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        m_tankMonoBehavior.TankModel.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        m_tankMonoBehavior.Turret.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        m_tankMonoBehavior.Turret.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        if(m_tankMonoBehavior.Turret_Tube != null)
        {
            m_tankMonoBehavior.Turret_Tube.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
            m_tankMonoBehavior.Turret_Tube.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        }
    }

    /// <summary>
    /// Works like SetMaterialColor, except that the enemy colour's alpha becomes the remaining life
    /// fraction, so it fades as the tank is damaged; 30 of 120 life gives alpha 0.25.
    /// </summary>
    protected void SetPaintingPercent(float remainingLifePercent)
    {
        var playerColor = GameTools.PlayerColor;
        var enemyColor = GameTools.EnemyColor;
        enemyColor.a = remainingLifePercent;
        m_tankMonoBehavior.TankModel.renderer.material.SetColor("_MyColor", playerColor);
        m_tankMonoBehavior.TankModel.renderer.material.SetColor("_TheirColor", enemyColor);
        m_tankMonoBehavior.Turret.renderer.material.SetColor("_MyColor", playerColor);
        m_tankMonoBehavior.Turret.renderer.material.SetColor("_TheirColor", enemyColor);
        if (m_tankMonoBehavior.Turret_Tube != null)
        {
            m_tankMonoBehavior.Turret_Tube.renderer.material.SetColor("_MyColor", playerColor);
            m_tankMonoBehavior.Turret_Tube.renderer.material.SetColor("_TheirColor", enemyColor);
        }
    }
    /// <summary>
    /// Updates paint and damage smoke after a hit, and plays the hit animation if none is running.
    /// Negative life returns early; zero still updates.
    /// </summary>
    protected override void InternalHit()
    {
        if (Life < 0)
        {
            return;
        }
            

        float remainingLifePercent = (float)Life / m_tankMonoBehavior.InitialLife;

        SetPaintingPercent(remainingLifePercent);

        // Smoke stages advance one per hit: a hit that takes full life under a third adds only the
        // first smoke, and the second appears on the next hit while life stays under a third.
        if (Life < m_tankMonoBehavior.InitialLife / 2 && m_damageIndex == 0)
        {
            m_damageIndex = 1;
            GameObject smoke = GameObjectExtension.Instantiate("Feedbacks/Smoke", m_tankMonoBehavior.Smoke1Offset.transform.position, Quaternion.identity);
            smoke.transform.parent = m_tankMonoBehavior.Smoke1Offset.transform;

        }
        else if (Life < m_tankMonoBehavior.InitialLife / 3 && m_damageIndex == 1)
        {
            m_damageIndex = 2;
            GameObject smoke = GameObjectExtension.Instantiate("Feedbacks/Smoke", m_tankMonoBehavior.Smoke2Offset.transform.position, Quaternion.identity);
            smoke.transform.localScale *= 0.85f;
            smoke.transform.parent = m_tankMonoBehavior.Smoke2Offset.transform;
        }


        if (GetAnimation<UnitAnimationHit>() == null)
        {
            Animations.Add(new UnitAnimationHit("Hit"));
        }
    }

    /// <summary>
    /// Only switches to Death here; UpdateInternal plays the death animation and stops the AI on
    /// its next frame. The squad centre is recomputed, and the tank's idle, run and turret loops
    /// are stopped before the death sound plays.
    /// </summary>
    protected override void InternalKill()
    {
        Squad.ComputeCenterOfMass();

        m_animationState = AnimationState.Death;

        AudioController.Stop("Fol_Veh_Tank0" + m_tankMonoBehavior.TankLevel + "_Static_Lp");
        AudioController.Stop("Fol_Veh_Tank0" + m_tankMonoBehavior.TankLevel + "_Run_Lp");
        AudioController.Stop("Fol_Veh_TankGen_Turret_Lp");
        AudioController.Play("Fol_Veh_Tank0" + m_tankMonoBehavior.TankLevel + "_Death");

        OnKillArmoredUnit();

		ResetColorVehicle();
    }

    /// <summary>
    /// Places the tank and its Destination at position, and fetches m_tankMonoBehavior so members
    /// that read it work even before Initialize runs.
    /// </summary>
    public override void InitializePosition(Vector3 position)
    {
        GameObject.transform.position = position;
        Position = position;
        Destination = position;
        m_tankMonoBehavior = GameObject.GetComponent<TankMonoBehavior>();
    }
}
