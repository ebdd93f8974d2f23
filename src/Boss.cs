/*
 * Drives a boss tank unit through a small state machine held in m_animationState. SetDestination
 * turns a navmesh path, or a straight line while BossGeneric.IsBossFighting is set, into waypoints
 * and enters PrepareMoving. UpdateInternal then turns the hull toward the first waypoint, drives
 * along the waypoints, and runs the death sequence after InternalKill. FindTarget picks the
 * nearest unit in range that a ray on the "Not Walkable" layer does not block, and a found target
 * halts movement for at least one second. All tuning values come from the BossMonoBehavior on the
 * same GameObject.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Gameplay.AI;
using static Shell;
using UnityEngine;

public class Boss : Unit
{
    public enum AnimationState
    {
        None,
        PrepareMoving,
        Moving,
        Shooting,
        Death,
        Dead
    }

    /// <summary>
    /// Reused buffer of candidate units, cleared on each target search instead of allocating a new
    /// list.
    /// </summary>
    private readonly List<Unit> m_unitsToShoot = new List<Unit>();
    /// <summary>
    /// Time of the last successful target acquisition; UpdateInternal waits one second after it
    /// before moving again.
    /// </summary>
    public float m_dontMoveTimer;
    /// <summary>
    /// Smoke stage: 0 none, 1 after the first smoke spawns, 2 after the second.
    /// </summary>
    private int m_damageIndex;
    private BossMonoBehavior m_bossMonoBehavior;
    private NavMeshPathWrapper m_path;
    private AnimationState m_animationState;
    /// <summary>
    /// True once the slow-down effect has started for the current destination; SetDestination
    /// resets it.
    /// </summary>
    private bool m_isSlowing;
    /// <summary>
    /// Path corners after the start point; null means there is nothing to drive to.
    /// </summary>
    private Vector3[] m_waypoints;
    private int m_currentWaypoint;
    private Shell.ShellPathInfos m_shellPathInfos;
    /// <summary>
    /// Earliest Time.time at which FindTarget will search again.
    /// </summary>
    private float m_timeNextTargetCheck;

    public override float Spacing
    {
        get { return 2; }
    }

    public override float Radius
    {
        get { return 8; }
    }

    public override bool HasDestination
    {
        // Always false, whatever the waypoint state.
        get { return false; }
    }

    public static Squad Create(GameObject spawnPoint)
    {
        // Spawns the boss prefab as a squad at the spawn point's position.
        Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Boss"), 100, spawnPoint.transform.position, null, 0, true, string.Empty, false, false, false, true);
        squad.DisableShoot = true;
        // The spawn point's GameObject name becomes the area this boss defends.
        squad.FirstUnit.AreaToDefend = spawnPoint.name;
        return squad;
    }

    public override void Initialize()
    {
        base.Initialize();

        // Created only once, so re-initializing keeps the existing wrapper.
        if (m_path == null)
        {
            m_path = new NavMeshPathWrapper();
        }

        // Replaces any inherited animation list, so the engine vibration is the only animation at
        // start.
        Animations = new List<UnitAnimation>();
        m_bossMonoBehavior = GameObject.GetComponent<BossMonoBehavior>();
        Animations.Add(new TankVibration(.1f, 1f));

        SetMaterialColor();

        CylinderSize = m_bossMonoBehavior.CylinderSize;

        // Destroys the squad's collider object.
        UnityEngine.Object.Destroy(Squad.SquadCollider.gameObject);

        MonoBehaviour[] components = GameObject.GetComponents<MonoBehaviour>();
        foreach (MonoBehaviour monobehaviour in components)
        {
            // Each shoot behaviour on the boss object gets a handler bound to this unit and its
            // tuning component.
            if (monobehaviour is IShootBehavior)
            {
                IShoot handler = (monobehaviour as IShootBehavior).GetHandler();
                handler.Initialize(this, m_bossMonoBehavior);
            }
        }
    }

    public override void Stop()
    {
        // Clearing the waypoints makes UpdateInternal stop driving and return false.
        m_waypoints = null;
    }

    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        // Works on a copy, so the boss's overrides do not change the shared team settings.
        m_teamInformation = new TeamInformation(teamInfos);
        m_teamInformation.SoldierSpeed = m_bossMonoBehavior.Speed;

        m_teamInformation.ShootAreaDamage = m_bossMonoBehavior.ShootAreaDamage;
        m_teamInformation.ShootDamage = m_bossMonoBehavior.ShootDamage;
        m_teamInformation.ShootRange = m_bossMonoBehavior.ShootRange;
        m_teamInformation.ShootRate = m_bossMonoBehavior.ShootRate;
        m_teamInformation.StopToFire = true;
    }

    public override string GetCurrentState()
    {
        return m_animationState.ToString();
    }

    /// <summary>
    /// Returns true while waypoints remain, and true on the frame the death sequence starts.
    /// </summary>
    public override bool UpdateInternal(bool stopMove)
    {
        UpdateAnimations();

        // Death runs once: it swaps vibration for the death animation, stops the squad AI and
        // moves to Dead.
        if (m_animationState == AnimationState.Death)
        {
            Animations.Add(new BossDeath(1f));
            Animations.Remove(GetAnimation<TankVibration>());
            if (Squad.AITree != null)
            {
                Squad.AITree.Stop();
            }
            m_animationState = AnimationState.Dead;
            return true;
        }
        else if (m_animationState == AnimationState.Dead)
        {
            // Once the death animation has left the list, leaves an avoid cylinder on the ground
            // at the boss's spot and removes the boss from its squad.
            if (GetAnimation<BossDeath>() == null)
            {
                GameObjectExtension.Instantiate("AvoidCylinder", new Vector3(Position.x, 0f, Position.z), Quaternion.identity);
                Squad.Remove(this);
            }
        }
        else if (m_animationState != AnimationState.Shooting)
        {
            if (m_animationState == AnimationState.PrepareMoving)
            {
                UpdatePrepareMoving();
            }
            else
            {
                // A dead unit, a stop request or a current target all keep the boss in place this
                // frame.
                if (IsDead || stopMove)
                {
                    return false;
                }

                if (Target != null)
                {
                    return false;
                }

                if (m_waypoints != null && m_currentWaypoint < m_waypoints.Length)
                {
                    Vector3 waypoint = m_waypoints[m_currentWaypoint];
                    Vector3 forward = waypoint - Position;
                    forward.y = 0;

                    // eulerAngles.y lies in [0, 360), so a slightly negative yaw reads near 360
                    // and still counts as off-center. RotateTowards turns the turret back to its
                    // rest rotation at RotationSpeed degrees per second.
                    if (Mathf.Abs(m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.y) > 5)
                    {
                        m_bossMonoBehavior.Turret.transform.localRotation = Quaternion.RotateTowards(
                            m_bossMonoBehavior.Turret.transform.localRotation, Quaternion.identity,
                            Time.deltaTime*m_bossMonoBehavior.RotationSpeed);
                    }
                }

                if (!TeamInformation.StopToFire || Target == null)
                {
                    // Driving also waits one second after the last target was seen, and until the
                    // prepare-move animation has finished.
                    if (m_waypoints != null && Time.time - m_dontMoveTimer >= 1 && GetAnimation<BossPrepareMoveAnimation>() == null)
                    {
                        if (m_currentWaypoint >= m_waypoints.Length)
                        {
                            m_waypoints = null;
                        }
                        else
                        {
                            UpdateMovingAnimation();

                            Vector3 waypoint = m_waypoints[m_currentWaypoint];
                            Vector3 toWaypoint = waypoint - Position;
                            toWaypoint.y = 0;

                            if (Mathf.Abs(m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.y) > 5)
                            {
                                m_bossMonoBehavior.Turret.transform.localRotation = Quaternion.RotateTowards(
                                    m_bossMonoBehavior.Turret.transform.localRotation, Quaternion.identity,
                                    Time.deltaTime*m_bossMonoBehavior.RotationSpeed);
                            }

                            // The hull turns in place until it faces within 5 degrees of the
                            // waypoint, and it only advances after that.
                            float angle = GenericTool.AngleSigned(toWaypoint,
                                GameObject.transform.rotation*Vector3.forward, Vector3.up);
                            if (Mathf.Abs(angle) > 5)
                            {
                                GameObject.transform.rotation = Quaternion.RotateTowards(
                                    GameObject.transform.rotation, Quaternion.LookRotation(toWaypoint),
                                    Time.deltaTime*m_bossMonoBehavior.RotationSpeed);
                            }
                            else
                            {
                                float magnitude = toWaypoint.magnitude;

                                // Fires at the first waypoint closer than 5 units after each
                                // SetDestination, whether or not it is the last one. It plays the
                                // end-move animation and tilts the turret 10 degrees. The added
                                // curve keys make the tilt peak at 0.3 of the tween's time and
                                // return to rest by the end.
                                if (magnitude < 5f && !m_isSlowing)
                                {
                                    Animations.Add(new BossEndMoveAnimation());
                                    Quaternion rotation =
                                        Quaternion.Euler(10f, m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.y,
                                            m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.z);
                                    TweenRotation tweenRotation = TweenRotation.Begin(m_bossMonoBehavior.Turret, 0.3f, rotation);
                                    tweenRotation.animationCurve.RemoveKey(1);
                                    tweenRotation.animationCurve.AddKey(0.3f, 1);
                                    tweenRotation.animationCurve.AddKey(1f, 0);
                                    m_isSlowing = true;
                                }

                                // On the last waypoint the speed eases with distance. Example with
                                // SoldierSpeed 100 and SpeedSlow 50: at 30 units min(100, 60) = 60
                                // and max(50, 60) = 60; at 10 units min(100, 20) = 20 and max(50,
                                // 20) = 50.
                                float speed = Mathf.Max(m_bossMonoBehavior.SpeedSlow,
                                    Mathf.Min(TeamInformation.SoldierSpeed, magnitude*2));
                                // Every waypoint before the last is driven at full SoldierSpeed.
                                if (m_currentWaypoint != m_waypoints.Length - 1)
                                {
                                    speed = TeamInformation.SoldierSpeed;
                                }

                                float step = speed*Time.deltaTime;

                                // Compares squared flat distances to avoid a square root. If the
                                // waypoint is farther than one frame's step, the boss moves that
                                // fraction of toWaypoint. Example: speed 60 and deltaTime 0.02
                                // give a step of 1.2; over 30 units stepRatio is 0.04. Height is
                                // always forced to 0.
                                if (GenericTool.GetDistanceWithoutYSq(waypoint, Position) > step*step)
                                {
                                    float stepRatio = step/magnitude;
                                    Position = new Vector3(Position.x + (stepRatio*toWaypoint.x), 0f, Position.z + (stepRatio*toWaypoint.z));
                                }
                                else
                                {
                                    // Within one step the boss snaps onto the waypoint and
                                    // advances the index.
                                    Position = new Vector3(waypoint.x, 0f, waypoint.z);
                                    m_currentWaypoint++;
                                    if (m_currentWaypoint >= m_waypoints.Length)
                                    {
                                        // After the last waypoint, clearing the list ends
                                        // movement, and the running loop sound gives way to the
                                        // idle loop.
                                        m_waypoints = null;
                                        AudioController.Stop("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Run_Lp");
                                        AudioController.Play("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Run_Stop");
                                        AudioController.Play("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Static_Lp");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return m_waypoints != null;
    }

    private void UpdateMovingAnimation()
    {
        // Scrolls the track texture 10 units per second along V so the treads appear to roll while
        // driving.
        Vector2 textureOffset = m_bossMonoBehavior.Tracks.renderer.material.GetTextureOffset("_MainTex");

        m_bossMonoBehavior.Tracks.renderer.material.SetTextureOffset("_MainTex",
            textureOffset + new Vector2(0, Time.deltaTime * 10));
    }

    private void UpdatePrepareMoving()
    {
        // Stays in PrepareMoving until SetDestination supplies waypoints.
        if (m_waypoints == null) return;

        if (m_animationState == AnimationState.Dead || m_animationState == AnimationState.Death) return;

        Vector3 waypoint = m_waypoints[m_currentWaypoint];
        Vector3 dir = waypoint - Position;
        dir.y = 0;

        if (Mathf.Abs(m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.y) > 5)
        {
            m_bossMonoBehavior.Turret.transform.localRotation = Quaternion.RotateTowards(
                m_bossMonoBehavior.Turret.transform.localRotation, Quaternion.identity, Time.deltaTime*m_bossMonoBehavior.RotationSpeed);
        }

        // Same 5-degree alignment rule as while driving: rotate first, and start only once the
        // hull faces the first waypoint.
        float angle = GenericTool.AngleSigned(dir, GameObject.transform.rotation*Vector3.forward, Vector3.up);
        if (Mathf.Abs(angle) > 5)
        {
            GameObject.transform.rotation = Quaternion.RotateTowards(
                GameObject.transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime*m_bossMonoBehavior.RotationSpeed);
        }
        else
        {
            // Leaves a track decal just above the ground, turned 90 degrees from the hull's
            // heading.
            GameObject track = GameObjectExtension.Instantiate("Feedbacks/Track", Position + new Vector3(0f, .1f, 0f),
                Quaternion.Euler(90f, GameObject.transform.rotation.eulerAngles.y - 90f, 0f));

            // This animation blocks driving in UpdateInternal until it leaves the list. Switching
            // to Moving hands control to the driving branch.
            Animations.Add(new BossPrepareMoveAnimation());
            m_animationState = AnimationState.Moving;
            // Tilts the turret -10 degrees with the same peak-and-return curve used when slowing.
            Quaternion rotation =
                Quaternion.Euler(-10f, m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.y, m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.z);
            TweenRotation tweenRotation = TweenRotation.Begin(m_bossMonoBehavior.Turret, 0.3f, rotation);
            tweenRotation.animationCurve.RemoveKey(1);
            tweenRotation.animationCurve.AddKey(0.3f, 1);
            tweenRotation.animationCurve.AddKey(1, 0);

            AudioController.Play("Fol_Veh_TankGen_Run_Start_Rnd"); 
            AudioController.Play("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Run_Lp");
            AudioController.Stop("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Static_Lp");
        }
    }

    /// <summary>
    /// Writes the path's real end point back into destination and returns whether a usable path
    /// exists.
    /// </summary>
    public override bool SetDestination(ref Vector3 destination)
    {
        if (m_animationState == AnimationState.Dead || m_animationState == AnimationState.Death)
        {
            return false;
        }

        m_currentWaypoint = 0;
        m_path.ClearCorners();
        bool pathFound;
        if (!BossGeneric.IsBossFighting)
        {
            pathFound = NavMesh.CalculatePath(Position, destination, SoldiersManager.NavmeshPassableMask, m_path.NavPath);
        }
        else
        {
            pathFound = true;
            // During the boss fight the navmesh is bypassed with a straight two-corner path from
            // the current position.
            m_path = new NavMeshPathWrapper(new Vector3[] {Position, destination}, NavMeshPathStatus.PathComplete);
        }

        if (pathFound)
        {
            // Corner 0 is the start position, so it is dropped. Example: corners [P, A, B] give
            // waypoints [A, B], and destination becomes B. A path with fewer than two corners
            // counts as not found.
            if (m_path.corners.Length >= 2)
            {
                m_waypoints = new Vector3[m_path.corners.Length - 1];
                Array.Copy(m_path.corners, 1, m_waypoints, 0, m_path.corners.Length - 1);
                destination = m_waypoints[m_waypoints.Length - 1];
            }
            else
            {
                m_waypoints = null;
                pathFound = false;
            }
        }
        else
        {
            m_waypoints = null;
        }

        // Runs even when no path was found, so the state still becomes PrepareMoving and the
        // slow-down flag is cleared.
        Destination = destination;
        m_animationState = AnimationState.PrepareMoving;
        m_isSlowing = false;

        return pathFound;
    }

    public override void FindTarget(List<Squad> squadsInRange)
    {
        // Searches at most every 0.1 s, or every 0.3 s after a blocked line of sight.
        if (m_timeNextTargetCheck > Time.time)
        {
            return;
        }

        if (Target != null)
        {
            // A target that is still within ShootRange on the flat plane is kept without
            // searching. This holds for any living target and for a leader even when it is dead.
            if (Target.IsLeader || !Target.IsDead)
            {
                Vector3 vectorToTargetWithoutYSq = Target.Position - Position;
                vectorToTargetWithoutYSq.y = 0;

                if (vectorToTargetWithoutYSq.sqrMagnitude < (TeamInformation.ShootRange * TeamInformation.ShootRange))
                {
                    return;
                }
            }
        }

        // Collects every unit of every squad passed in, then keeps the nearest one within
        // ShootRange, comparing squared flat distances. Null units are skipped.
        m_unitsToShoot.Clear();

        for (int i = 0; i < squadsInRange.Count; i++)
        {
            m_unitsToShoot.AddRange(squadsInRange[i].Units);
        }

        // Cleared first, so Target stays null when no unit is in range.
        Target = null;
        Vector3 vectorToTarget = Vector3.zero;
        Vector3 vectorToClosestTarget = Vector3.zero;
        float closestDistanceWithoutYSq = float.MaxValue;

        for (int i = 0; i < m_unitsToShoot.Count; i++)
        {
            Unit soldier = m_unitsToShoot[i];

            if (soldier == null)
            {
                continue;
            }

            vectorToTarget = soldier.Position - Position;
            vectorToTarget.y = 0;

            float sqrMagnitude = vectorToTarget.sqrMagnitude;
            if (sqrMagnitude < (TeamInformation.ShootRange * TeamInformation.ShootRange) && sqrMagnitude < closestDistanceWithoutYSq)
            {
                closestDistanceWithoutYSq = sqrMagnitude;
                vectorToClosestTarget = vectorToTarget;
                Target = soldier;
            }
        }

        m_timeNextTargetCheck = Time.time + 0.1f;

        if (Target != null)
        {
            // The ray uses the flat vector from the boss's position and stops at the target's
            // distance. Any hit on the "Not Walkable" layer drops the target.
            Ray ray = new Ray(Position, vectorToClosestTarget);
            if (Physics.Raycast(ray, Mathf.Sqrt(closestDistanceWithoutYSq), 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                Target = null;
                m_timeNextTargetCheck = Time.time + 0.3f;
            }
        }

        // Records when a target was seen; UpdateInternal uses it for the one-second hold.
        if (Target != null)
            m_dontMoveTimer = Time.time;
    }

    /// <summary>
    /// Sets both team colors on the hull, turret and, when present, the tube materials.
    /// </summary>
    protected void SetMaterialColor()
    {
        m_bossMonoBehavior.TankModel.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        m_bossMonoBehavior.TankModel.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        m_bossMonoBehavior.Turret.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        m_bossMonoBehavior.Turret.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        if (m_bossMonoBehavior.Turret_Tube != null)
        {
            m_bossMonoBehavior.Turret_Tube.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
            m_bossMonoBehavior.Turret_Tube.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        }
    }

    /// <summary>
    /// The enemy color's alpha is set to the fraction of life left, while the player color is
    /// unchanged. Example: 250 of 1000 life gives an alpha of 0.25.
    /// </summary>
    protected void SetPaintingPercent(float remainingLifePercent)
    {
        Color playerColor = GameTools.PlayerColor;
        Color enemyColor = GameTools.EnemyColor;
        enemyColor.a = remainingLifePercent;
        m_bossMonoBehavior.TankModel.renderer.material.SetColor("_MyColor", playerColor);
        m_bossMonoBehavior.TankModel.renderer.material.SetColor("_TheirColor", enemyColor);
        m_bossMonoBehavior.Turret.renderer.material.SetColor("_MyColor", playerColor);
        m_bossMonoBehavior.Turret.renderer.material.SetColor("_TheirColor", enemyColor);
        if (m_bossMonoBehavior.Turret_Tube != null)
        {
            m_bossMonoBehavior.Turret_Tube.renderer.material.SetColor("_MyColor", playerColor);
            m_bossMonoBehavior.Turret_Tube.renderer.material.SetColor("_TheirColor", enemyColor);
        }
    }

    public override void Shoot()
    {
        if (m_animationState == AnimationState.Dead || m_animationState == AnimationState.Death)
        {
            return;
        }
    }

    protected override void InternalKill()
    {
        // Setting Death makes the next UpdateInternal run the death sequence. The engine loops are
        // stopped before the death sound plays.
        Squad.ComputeCenterOfMass();
        m_animationState = AnimationState.Death;
        AudioController.Stop("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Static_Lp");
        AudioController.Stop("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Run_Lp");
        AudioController.Play("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Death");
        OnKillArmoredUnit();
        ResetColorVehicle();
    }

    protected override void InternalHit()
    {
        if (Life < 0)
        {
            return;
        }

        // Both values are cast to float so the ratio keeps its fraction.
        float remainingLifePercent = (float)Life / (float)m_bossMonoBehavior.InitialLife;

        SetPaintingPercent(remainingLifePercent);
        // Smoke thresholds are half and a third of InitialLife, for example 500 and about 333 at
        // 1000. Because of the else-if and the stage check, one hit that drops life from above
        // half to below a third spawns only the first smoke; the second comes on a later hit.
        if (Life < m_bossMonoBehavior.InitialLife / 2 && m_damageIndex == 0)
        {
            m_damageIndex = 1;
            GameObject smoke = GameObjectExtension.Instantiate("Feedbacks/Smoke", m_bossMonoBehavior.Smoke1Offset.transform.position, Quaternion.identity);
            smoke.transform.parent = m_bossMonoBehavior.Smoke1Offset.transform;
        }
        else if (Life < m_bossMonoBehavior.InitialLife / 3 && m_damageIndex == 1)
        {
            m_damageIndex = 2;
            GameObject smoke = GameObjectExtension.Instantiate("Feedbacks/Smoke", m_bossMonoBehavior.Smoke2Offset.transform.position, Quaternion.identity);
            smoke.transform.localScale *= 0.85f;
            smoke.transform.parent = m_bossMonoBehavior.Smoke2Offset.transform;
        }

        // Only one hit animation runs at a time.
        if (GetAnimation<UnitAnimationHit>() == null)
        {
            Animations.Add(new UnitAnimationHit("Hit"));
        }
    }

    public override void InitializePosition(Vector3 position)
    {
        GameObject.transform.position = position;
        Position = position;
        Destination = position;
        // The tuning component is fetched here as well as in Initialize, so whichever runs first
        // sets it.
        m_bossMonoBehavior = GameObject.GetComponent<BossMonoBehavior>();
    }
}
