/*
 * Drives one sprite-based soldier unit. Each frame UpdateInternal plays its animations, walks it
 * along waypoints and eases its position toward a separately advanced settle point. It then pushes
 * position, draw order, flag and texture to a sprite in the shared soldiers sprite batch.
 * SetDestination fills the waypoint array from a navmesh path computed in one static path object
 * shared by all soldiers, or from a straight line when pathfinding is skipped or incomplete.
 * FindTarget keeps or picks a unit to fire at, and Shoot checks range and line of sight before
 * handing a bullet to ShootManager. Initialize must run before any update, since it creates the
 * sprite, the static texture lookup and the shared path.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Gameplay.AI;
using UnityEngine;

/// <summary>
/// The sprite, flag tween and default sizes set in Initialize are read without null checks by the
/// update, flag and texture methods.
/// </summary>
public class Soldier : Unit
{
    protected const float BulletSpeedMin = 40f;
    protected const float BulletSpeedMax = 80f;
    /// <summary>
    /// Added to the heading in LookAt before it is sorted into the eight texture sectors, so sector
    /// 0 is not centred on the +z direction.
    /// </summary>
    public const float CameraRotationOffset = -0.7853982f;

    #region Animation
    public enum AnimationState
    {
        None = 0,
        Selection = 1,
        Moving = 2,
        EndMoving = 3,
        Death = 4,
        Reviving = 5,
        Explosion = 6,
    }
    #endregion

    /// <summary>
    /// Packs one texture choice into a single integer key for s_textureIndexes. Each field takes
    /// one decimal digit, so each must stay between 0 and 9 for keys to stay distinct.
    /// </summary>
    public struct TextureInfos
    {
        public int Direction;
        public int Damage;
        public int Selected;
        public int Team;

        /// <summary>
        /// Example: Direction 3, Damage 2, Selected 1, Team 1 gives 3 + 20 + 100 + 1000 = 1123.
        /// </summary>
        public int GetValue() { return Direction + Damage * 10 + Selected * 100 + Team * 1000; }
    }

    /// <summary>
    /// Scratch list reused by every soldier's FindTarget. It is cleared at the start of each
    /// search, so its contents are only valid during that call.
    /// </summary>
    protected static readonly List<Unit> s_unitsToShoot = new List<Unit>();
    /// <summary>
    /// Maps a direction index 0 to 7 to the digit appended after "_000" when a TextureOverride name
    /// is used; for example direction 7 gives "_0005".
    /// </summary>
    public static int[] s_textureDirections = new int[] { 6, 7, 8,
                                                          1, 2, 3,
                                                          4, 5 };

    /// <summary>
    /// Base sprite names indexed by direction 0 to 7. As a static initializer it reads
    /// SoldiersManager.Instance when the type is first initialized, so that instance has to exist
    /// by then.
    /// </summary>
    public static string[] s_textureNames = new string[]   { SoldiersManager.Instance.TextureTopName, SoldiersManager.Instance.TextureTopLeftName, SoldiersManager.Instance.TextureLeftName ,
                                                       SoldiersManager.Instance.TextureBottomLeftName, SoldiersManager.Instance.TextureBottomName, SoldiersManager.Instance.TextureBottomRightName ,
                                                       SoldiersManager.Instance.TextureRightName, SoldiersManager.Instance.TextureTopRightName };

    /// <summary>
    /// When true, a Team 0 death spawns a pooled splash object; when false it leaves a dead mark
    /// through SoldiersManager instead.
    /// </summary>
    public bool ExplodeOnKill = true;
    /// <summary>
    /// Multiplier on walking distance per frame. UpdateWallAvoidance raises it so a detour takes
    /// the time of the direct route, and it goes back to 1 once the detour's two waypoints are
    /// reached.
    /// </summary>
    public float m_speedBoost = 1f;

    public override float Spacing { get { return 2f; } }
    public override float Radius { get { return 2.5f; } }
    private TweenScale m_tweenScale;

    public bool AccelerateSplashDisappearance;
    /// <summary>
    /// Last raw direction passed to LookAt, before the camera offset is applied.
    /// </summary>
    public Vector3 LookDirection;
    /// <summary>
    /// Turns off only the walking and idle glide or wave animations; the soldier still moves when
    /// it is false.
    /// </summary>
    protected bool m_moveAnimationEnabled = true;
    public string CurrentTextureName;
    public bool GoOutOfScreen;

    /// <summary>
    /// True while a waypoint array exists, even an empty one; IsMoving also requires at least one
    /// waypoint.
    /// </summary>
    public override bool HasDestination
    {
        get { return m_waypoints != null; }
    }

    /// <summary>
    /// The settle point that UpdatePushForce pulls Position toward and that decides when a waypoint
    /// counts as reached.
    /// </summary>
    public override Vector3 TargetPosition
    {
        get { return m_targetPosition; }
        set { m_targetPosition = value; }
    }

    public Sprite Sprite
    {
        get { return m_sprite; }
    }

    /// <summary>
    /// Set in Initialize when the soldier skin is one of the two names listed there. For
    /// non-special units it switches the walking and idle animations from wave to glide.
    /// </summary>
    private bool m_glidingPigment;

    /// <summary>
    /// Added after the depth term in the draw layer, letting subclasses shift this sprite's order
    /// against others at the same spot.
    /// </summary>
    protected int m_sortingOffset = 0;

    /// <summary>
    /// Single navmesh path object shared by all soldiers as scratch space. SetDestination copies
    /// its corners into m_waypoints, so no soldier reads it between calls.
    /// </summary>
    private static NavMeshPathWrapper s_path = null;
    /// <summary>
    /// Counter that hands each soldier a distinct m_index in creation order, starting at 0.
    /// </summary>
    private static int s_globalIndex = 0;

    /// <summary>
    /// Must run once before UpdateInternal. The spawn animation it adds holds the soldier still,
    /// because UpdateInternal returns early while that animation exists.
    /// </summary>
    public override void Initialize()
    {
        // The texture lookup is static, so only the first soldier to initialize builds it.
        if (Soldier.s_textureIndexes == null)
        {
            InitializeTextures();
        }

        List<string> glidingPigment = new List<string>();
        glidingPigment.Add("SoldierSkin_704");
        glidingPigment.Add("SoldierSkin_708");
        // Team 0 reads the player's skin name, falling back to the saved "SoldierSkin" preference
        // when there is no player object; other teams read SkinMacroBuilder's skin.
        if (this.Team == 0)
            if (GameTools.Player != null)
                m_glidingPigment = glidingPigment.Contains(GameTools.Player.SoldierSkinName);
            else
                m_glidingPigment = glidingPigment.Contains(PlayerPrefs.GetString("SoldierSkin"));
        else
            m_glidingPigment = glidingPigment.Contains(SkinMacroBuilder.SoldierSkin);

        if (s_path == null)
        {
            s_path = new NavMeshPathWrapper();
        }

        m_index = s_globalIndex++;
        m_targetPosition = Position;

        m_xDefaultSpriteSize = UnitSizeX;
        m_yDefaultSpriteSize = UnitSizeY;
        m_lastAngle = float.MaxValue;

        // Random value between 0 and 2π, passed to every walking and idle glide or wave animation
        // this soldier creates.
        m_randomMoveOffset = Random.Range(0, Mathf.PI * 2);

        UnitAnimationSpawn animSpawn = new UnitAnimationSpawn("spawn", 0.1f, 6);
        animSpawn.WaitOffset = 0.3f;
        Animations.Add(animSpawn);

        // Sets the squad-wide wait value each time any member initializes.
        this.Squad.m_waitForMove = 0.7f;
        // flag
        if (this.Flag != null)
        {
            // The flag's TweenScale is kept because UpdateFlag rewrites its from and to values
            // instead of the scale while it is enabled. UpdateFlag expects this component whenever
            // Flag is set.
            m_tweenScale = Flag.GetComponent<TweenScale>();
            m_tweenScale.enabled = true;
            UpdateFlag();
        }

        // Runs last, so the texture chosen in it already sees the team and skin state set above.
        InitializeSprite();
    }

    /// <summary>
    /// Builds s_textureIndexes by trying every combination of three team variants, two selection
    /// states, three damage states and eight directions, 144 names in all. It stores the batch
    /// element index for each name that exists.
    /// </summary>
    private void InitializeTextures()
    {
        Soldier.s_textureIndexes = new Dictionary<int, int>();
        for (int white = 0; white < 3; ++white)
            for (int selected = 0; selected < 2; ++selected)
                for (int damage = 0; damage < 3; ++damage)
                    for (int direction = 0; direction < 8; ++direction)
                    {
                        int index = 0;
                        string name = s_textureNames[direction];
                        // Damage 1 maps to the "_d" suffix, 2 to "_b" and 0 to "_a". UpdateTexture
                        // sets 1 below half life and 2 below 95 percent.
                        if (damage == 1)
                            name += "_d";
                        else if (damage == 2)
                            name += "_b";
                        else
                            name += "_a";
                        if (selected == 1)
                            name += "_s";
                        // Team variant 1 adds "_r", 2 adds "_black" and 0 adds nothing. For
                        // example direction 0, damage 1, selected, variant 1 looks up the top name
                        // followed by "_d_s_r".
                        if (white == 1)
                            name += "_r";
                        else if (white == 2)
                            name += "_black";
                        index = SoldiersManager.Instance.SpriteBatchInfos.GetIndexByName(name);
                        // A name absent from the batch gets no key. UpdateTexture reads the
                        // dictionary with its indexer, which throws for an absent key, so every
                        // combination it can request needs a sprite.
                        if (index == -1)
                        {
                            continue;
                        }

                        Soldier.TextureInfos infos = new Soldier.TextureInfos();
                        infos.Damage = damage;
                        infos.Direction = direction;
                        infos.Selected = selected;
                        infos.Team = white;

                        Soldier.s_textureIndexes.Add(infos.GetValue(), index);
                    }
    }

    /// <summary>
    /// Creates this soldier's sprite in the shared batch. It starts fully transparent with a
    /// placeholder element, and the UpdateTexture call then switches it to the element for the
    /// current state.
    /// </summary>
    private void InitializeSprite()
    {
        m_updateTexture = true;

        m_sprite = SoldiersManager.Instance.SpriteBatchInfos.AddSprite(UnitSizeX, UnitSizeY, "soldat_static0001_a_r", Position);
        this.Sprite.Anchor = Sprite.EnumAnchor.Bottom;
        this.Sprite.SetColor(new Color(0f, 0f, 0f, 0f));

        SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.UpdateBounds();

        if (m_updateTexture)
            UpdateTexture();

        // The draw layer falls as x + z grows, with x − z as a smaller tie-breaker. Example with
        // zero offsets at (1, 0, 2): (3 × 1000) + (−1) = 2999, so the layer is −2999 plus
        // m_sortingOffset.
        this.Sprite.SetDrawLayer(-(int)(((Position.x + Position.z + this.DrawingOffset.x + this.DrawingOffset.z) * 1000) +
                                        (Position.x - Position.z + DrawingOffset.x - DrawingOffset.z)) + m_sortingOffset);
    }

    /// <summary>
    /// Drops any previous route first. The drawn position includes DrawingOffset, while the settle
    /// point m_targetPosition does not.
    /// </summary>
    public override void InitializePosition(Vector3 position)
    {
        Stop();
        Position = position + this.DrawingOffset;
        m_targetPosition = position;
        Destination = Position;
    }

    private float m_xDefaultSpriteSize;
    private float m_yDefaultSpriteSize;
    private bool m_updateTexture;

    protected AnimationState m_animationState = AnimationState.None;
    private float m_animationTimer = 0f;

    protected Vector3[] m_waypoints = null;
    private int m_currentWaypoint = 0;

    protected float m_lastAngle = 0f;
    private float m_randomMoveOffset = 0f;

    private Vector3 m_targetPosition;
    private int m_boostIndex = 0;

    /// <summary>
    /// Leaders get LeaderLife even when special, because that check comes second and overwrites;
    /// special non-leaders keep their current Life. The texture is flagged because the damage
    /// variant depends on life.
    /// </summary>
    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        if (IsSpecialUnit == false)
            Life = teamInfos.Life;
        if (IsLeader == true)
            Life = teamInfos.LeaderLife;

        m_updateTexture = true;
    }


    private bool m_selected = false;

    private Sprite m_sprite;

    /// <summary>
    /// Applies the new life values first, then stores the information, so later reads of
    /// TeamInformation such as range, speed and the life ratio in UpdateTexture use it.
    /// </summary>
    public void OverrideTeamInformation(TeamInformation teaminfos)
    {
        SetTeamInformation(teaminfos);
        m_teamInformation = teaminfos;
    }

    public override void LateUpdate()
    {
        UpdateLateAnimations();
    }

    /// <summary>
    /// Per-frame step. Returns true while the soldier is dying, spawning or told to hold still, and
    /// otherwise whether waypoints remain after this frame.
    /// </summary>
    public override bool UpdateInternal(bool stopMove)
    {
        // Iterating backwards lets finished animations be removed by index without skipping the
        // next one.
        for (int i = Animations.Count - 1; i >= 0; i--)
            if (Animations[i].Update(this, Time.deltaTime) == false)
                this.Animations.RemoveAt(i);

        if (Flag != null)
            Flag.renderer.enabled = !this.Sprite.hidden;

        if (m_animationState == AnimationState.Death)
        {
            if (Flag != null)
                Flag.renderer.enabled = false;

            // True only in the frame where the timer, started at −KillTimer by InternalKill, lies
            // in [0, deltaTime), so enemy soldiers play the death sound once.
            if (m_animationTimer >= 0f && (m_animationTimer - Time.deltaTime) < 0f && this.Team != 0)
            {
                AudioController.Play("Gui_Npc_Death_Rnd");
            }

            // 0.3 seconds after the timer passes zero, the sprite is removed and the unit
            // destroyed. Killed enemies with GiveReserve first show kill feedback and add
            // ReservePerKill to the gauge.
            if (m_animationTimer > 0.3f)
            {
                if (Team != 0 && GiveReserve == true)
                {
                    UI.Instance.FeedbackKillManager.AddFeedback(Position);
                    ClassicGameplay.Instance.AddGauge(ClassicGameplay.Instance.ReservePerKill, true);
                }

                SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(Sprite);
                Destroy();
            }
            m_animationTimer += Time.deltaTime;

            return true;
        }

        // While the spawn animation runs, the soldier neither moves nor updates its sprite
        // position.
        UnitAnimationSpawn animSpawn = GetAnimation<UnitAnimationSpawn>();
        if (animSpawn != null)
        {
            return true;
        }

        if (stopMove == true)
        {
            return true;
        }

        if (!IsParalyzed)
            UpdatePushForce();

        float sqrDistToTarget = 0;
        if (Target != null)
            sqrDistToTarget = (this.Position - Target.Position).sqrMagnitude;
        // Halving and then multiplying in this order yields ShootRange² / 4; with ShootRange 20
        // the limit is 100, a distance of 10. A soldier that close to a unit of its squad's target
        // squad drops its route, unless that squad is flagged KillSquad.
        if (this.Squad.TargetSquad != null && Target != null && Target.Squad == this.Squad.TargetSquad
            && sqrDistToTarget <= TeamInformation.ShootRange / 2 * TeamInformation.ShootRange / 2 && !Target.Squad.KillSquad)
        {
            Stop();
        }
        // Walking continues when the team does not stop to fire, there is no target, or the target
        // is beyond half the shoot range. Otherwise control falls to the idle branch and the squad
        // is marked as stopped to fire.
        if (TeamInformation.StopToFire == false || Target == null || sqrDistToTarget > TeamInformation.ShootRange / 2 * TeamInformation.ShootRange / 2)
        {
            if (m_waypoints != null)
            {
                // A route that is already fully consumed is cleared here without calling
                // DestinationReached.
                if (m_currentWaypoint >= m_waypoints.Length)
                {
                    m_waypoints = null;
                    m_currentWaypoint = 0;
                }
                else if (!IsParalyzed)
                {
                    if (m_moveAnimationEnabled)
                    {
                        // Moving keeps a single walking animation alive: a new one is added if
                        // none exists, or the existing one's end is pushed 0.1 seconds past its
                        // timer, so it stops shortly after movement does.
                        if (m_glidingPigment && !IsSpecialUnit)
                        {
                            UnitAnimationGlide waveAnim = GetAnimation<UnitAnimationGlide>();
                            if (waveAnim == null)
                            {
                                Animations.Add(new UnitAnimationGlide("glide", 1f, 0.03f, 3f, m_randomMoveOffset));
                            }
                            else if (waveAnim.Name == "glide")
                            {
                                waveAnim.ChangeParameter(3f, 0.3f);
                                waveAnim.TimeEnd = waveAnim.Timer + 0.1f;
                            }
                        }
                        else
                        {
                            UnitAnimationWave waveAnim = GetAnimation<UnitAnimationWave>();
                            if (waveAnim == null)
                            {
                                Animations.Add(new UnitAnimationWave("move", 0.1f, 0.3f, 10f, m_randomMoveOffset, 1f));
                            }
                            else if (waveAnim.Name == "move")
                            {
                                waveAnim.TimeEnd = waveAnim.Timer + 0.1f;
                            }
                        }
                    }

                    // Position steps toward the current waypoint by SoldierSpeed × deltaTime ×
                    // m_speedBoost, or snaps onto it when closer; with speed 10, deltaTime 0.02
                    // and boost 1 the step is 0.2. The soldier turns to face only on frames where
                    // it actually steps.
                    Vector3 targetPosition = m_waypoints[m_currentWaypoint];
                    Vector3 diff = targetPosition - Position;

                    diff.y = 0;
                    float sqrMag = diff.sqrMagnitude;
                    float travelDist = TeamInformation.SoldierSpeed * Time.deltaTime * m_speedBoost;
                    if (sqrMag > travelDist * travelDist)
                    {
                        float normalize = travelDist / Mathf.Sqrt(sqrMag);
                        Position.x += normalize * diff.x;
                        Position.y = 0;
                        Position.z += normalize * diff.z;

                        LookAt(diff);
                    }
                    else
                    {
                        Position.x = targetPosition.x;
                        Position.y = 0;
                        Position.z = targetPosition.z;
                    }

                    // The settle point advances toward the same waypoint on its own, and it alone
                    // decides when the waypoint is reached; UpdatePushForce then pulls Position
                    // after it.
                    diff = targetPosition - m_targetPosition;
                    diff.y = 0;
                    sqrMag = diff.sqrMagnitude;
                    travelDist = TeamInformation.SoldierSpeed * Time.deltaTime * m_speedBoost;
                    if (sqrMag > travelDist * travelDist)
                    {
                        float normalize = travelDist / Mathf.Sqrt(sqrMag);
                        m_targetPosition = new Vector3(m_targetPosition.x + normalize * diff.x, Position.y, m_targetPosition.z + normalize * diff.z);
                    }
                    else
                    {
                        m_targetPosition = targetPosition;
                        m_currentWaypoint++;
                        // Only UpdateWallAvoidance sets m_boostIndex, to 2, so the speed boost
                        // resets once both detour waypoints have been reached.
                        m_boostIndex--;
                        if (m_boostIndex == 0)
                            m_speedBoost = 1f;
                        // DestinationReached runs only when the last waypoint is reached in this
                        // step, not when an already used-up route is cleared above.
                        if (m_currentWaypoint >= m_waypoints.Length)
                        {
                            m_waypoints = null;

                            DestinationReached();
                        }
                    }
                }
                // Jumping to Pouet skips the idle glide and leaves IsStoppedToFire false while a
                // route exists, even if paralysis kept the soldier from moving this frame.
                Squad.IsStoppedToFire = false;
                goto Pouet;
            }
        }
        // Idle branch, reached with no route or when stopped to fire; gliding soldiers keep a
        // slower, smaller glide animation alive.
        if (m_glidingPigment && !IsSpecialUnit && m_moveAnimationEnabled)
        {
            UnitAnimationGlide waveAnim = GetAnimation<UnitAnimationGlide>();
            if (waveAnim == null)
            {
                Animations.Add(new UnitAnimationGlide("glide", 1f, 0.003f, 1f, m_randomMoveOffset));
            }
            else if (waveAnim.Name == "glide")
            {
                waveAnim.ChangeParameter(1f, 0.08f);
                waveAnim.TimeEnd = waveAnim.Timer + 0.1f;
            }
        }
        Squad.IsStoppedToFire = true;

    // Both the moving and idle paths end here to push rotation, position, draw order, flag and
    // texture to the sprite.
    Pouet:

        if (UpdateRotation)
        {
            Sprite.SetRotation(Rotation);
            UpdateRotation = false;
        }

        Sprite.SetPosition(Position + DrawingOffset, false);
        this.Sprite.SetDrawLayer(-(int)(((Position.x + Position.z + this.DrawingOffset.x + this.DrawingOffset.z) * 1000) +
                                        (Position.x - Position.z + DrawingOffset.x - DrawingOffset.z)) + m_sortingOffset);

        if (Flag != null)
            UpdateFlag();
        if (m_updateTexture)
            UpdateTexture();
        return m_waypoints != null;
    }

    /// <summary>
    /// Hook called once when the final waypoint of a route is reached during movement; it does
    /// nothing here.
    /// </summary>
    protected virtual void DestinationReached()
    {
    }

    private float m_avoidanceTimer = 0;

    /// <summary>
    /// Every 0.3 to 0.6 seconds, casts a 10-unit ray toward the current waypoint against the
    /// "Avoid" layer. On a hit it inserts a point beside the obstacle and a point beyond it ahead
    /// of the current waypoint, and raises m_speedBoost.
    /// </summary>
    private void UpdateWallAvoidance()
    {
        m_avoidanceTimer -= Time.deltaTime;
        if (m_avoidanceTimer > 0)
            return;
        m_avoidanceTimer = Random.Range(0.3f, 0.6f);
        // Reads m_waypoints at m_currentWaypoint, so it needs an active route with that index in
        // range.
        Vector3 currentTarget = m_waypoints[m_currentWaypoint];
        Vector3 direction = currentTarget - Position;
        direction.y = 0;
        direction.Normalize();
        RaycastHit hit;
        int layer = 1 << LayerMask.NameToLayer("Avoid");
        Ray ray = new Ray(Position, direction);
        if (Physics.Raycast(ray, out hit, 10, layer))
        {
            Debug.DrawLine(Position, Position + direction * 10, Color.red, 0.5f);
            // The hit collider is read as a CapsuleCollider, and three times its radius sets how
            // far each inserted point sits from the hit point.
            CapsuleCollider capsule = hit.collider as CapsuleCollider;
            var wayPoints = new List<Vector3>(m_waypoints);
            // (−z, 0, x) is the travel direction rotated a quarter turn in the ground plane, which
            // places the sideways point.
            wayPoints.Insert(m_currentWaypoint, hit.point + new Vector3(-direction.z, 0, direction.x) * capsule.radius * 3);
            wayPoints.Insert(m_currentWaypoint + 1, hit.point + direction * capsule.radius * 3);
            Debug.DrawLine(Position, wayPoints[m_currentWaypoint], Color.green, 0.5f);
            Debug.DrawLine(wayPoints[m_currentWaypoint], wayPoints[m_currentWaypoint+1], Color.green, 0.5f);
            m_waypoints = wayPoints.ToArray();
            float detourDistance = Vector3.Distance(Position, wayPoints[m_currentWaypoint]) + Vector3.Distance(wayPoints[m_currentWaypoint], wayPoints[m_currentWaypoint + 1]);
            float directDistance = Vector3.Distance(Position, wayPoints[m_currentWaypoint + 1]);
            m_boostIndex = 2;
            // Example: legs of 6 and 4 against a direct distance of 8 give a boost of 10 / 8 =
            // 1.25. Setting m_boostIndex to 2 resets the boost after both inserted points are
            // reached.
            m_speedBoost = detourDistance / directDistance;
        }
    }

    /// <summary>
    /// Places and orients the squad flag above this soldier; it is skipped while the sprite is
    /// hidden.
    /// </summary>
    private void UpdateFlag()
    {
        if (this.Sprite != null && this.Sprite.hidden)
            return;

        // Projects the squad's destination and centre of mass onto x − z. When the destination
        // lies more than 0.1 further along that axis, the flag uses a mirrored scale and a
        // different fixed offset.
        float destinationAxeX = Squad.LastDestination.x - Squad.LastDestination.z;
        float centerOfMassAxeX = Squad.CenterOfMass.x - Squad.CenterOfMass.z;

        if (destinationAxeX - centerOfMassAxeX > 0.1f)
        {
            // While the tween is enabled, only its from and to values change, so the flip takes
            // effect through the tween rather than by a direct scale.
            if (m_tweenScale.enabled == false)
            {
                Flag.transform.localScale = new Vector3(-0.9f, 0.9f, 0.9f);
            }
            else
            {
                m_tweenScale.from = new Vector3(-0.9f, 0, 0.9f);
                m_tweenScale.to = new Vector3(-0.9f, 0.9f, 0.9f);
            }

            // The final position adds the one-frame FlagOffset, the soldier position and the
            // heading-dependent offset from UpdateFlagPosition.
            Flag.transform.position = FlagOffset + Position + UpdateFlagPosition() + new Vector3(0, -2.0827918f, 0);
        }
        else
        {
            if (m_tweenScale.enabled == false)
            {
                Flag.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
            else
            {
                m_tweenScale.from = new Vector3(0.9f, 0, 0.9f);
                m_tweenScale.to = new Vector3(0.9f, 0.9f, 0.9f);
            }

            Flag.transform.position = FlagOffset + Position + UpdateFlagPosition() + new Vector3(0.98f, -1.9827919f, -1.06f);
        }

        // FlagOffset is used up on each call, so it has to be set again every frame to keep
        // shifting the flag.
        FlagOffset = Vector3.zero;
    }

    /// <summary>
    /// With a push force active, the soldier drifts by its Direction per second until the force's
    /// timer drops below zero and the force is discarded. Otherwise Position is pulled toward the
    /// settle point m_targetPosition.
    /// </summary>
    private void UpdatePushForce()
    {
        if (PushForce != null)
        {
            PushForce.Timer -= Time.deltaTime;

            Position += PushForce.Direction * Time.deltaTime;

            if (PushForce.Timer < 0)
                PushForce = null;
        }
        else
        {
            float push = Time.deltaTime * 8;

            // Within 0.2 of the settle point, measured without y, GenericTool.SetXZ is called with
            // both points; otherwise the pull grows with the squared distance.
            if (GenericTool.GetDistanceWithoutYSq(m_targetPosition, Position) < 0.2f * 0.2f)
                GenericTool.SetXZ(Position, m_targetPosition);
            else
            {
                Vector3 posDiff = m_targetPosition - Position;
                posDiff.y = 0;
                // The pull is capped at 20 per frame. Example: distance 1, deltaTime 0.02 and
                // PushBackSpeed 5 give 1 × 0.16 × 5 = 0.8.
                float moveFactor = Mathf.Min(20, posDiff.sqrMagnitude * push * TeamInformation.PushBackSpeed);
                Position += moveFactor * posDiff.normalized;
            }
        }
    }

    public override bool IsMoving()
    {
        return m_waypoints != null && m_waypoints.Length > 0;
    }

    /// <summary>
    /// Builds a route and returns true if one was set up or no planning was possible; false means
    /// no usable path. When a navmesh path is used, destination is changed to the route's final
    /// point.
    /// </summary>
    public override bool SetDestination(ref Vector3 destination)
    {
	    // Immobile units, and calls after ResetNavMesh cleared the shared path, return true
	    // without touching the route.
	    if(CanMove == false || s_path == null)
	       return true;

        OffsetFromWantedPosition = Vector3.zero;

        m_currentWaypoint = 0;
        s_path.ClearCorners();

        // Enemy squads without an AI tree, or that force pathfinding off, walk straight to the
        // destination as one waypoint.
        if (Team != 0 && (this.Squad.AITree == null || Squad.ForceDontUsePathfinding))
        {
            m_waypoints = new Vector3[1];
            m_waypoints[0] = destination;
            Destination = destination;
            return true;
        }

        bool isCalculated = false;
        // During a boss fight no navmesh query is made; a two-point straight path replaces the
        // shared path object.
        if (!BossGeneric.IsBossFighting)
        {
            if (s_path == null)
            {
                s_path = new NavMeshPathWrapper();
            }

            isCalculated = NavMesh.CalculatePath(Position, destination, SoldiersManager.NavmeshPassableMask, s_path.NavPath);
        }
        else
        {
            isCalculated = true;
            s_path = new NavMeshPathWrapper(new Vector3[] { Position, destination }, NavMeshPathStatus.PathComplete);
        }

        // For an incomplete path, a ray raised 1 unit is cast toward the destination against "Not
        // Walkable". On a hit the path is recomputed to a point 2 units short of the wall and the
        // remainder goes into OffsetFromWantedPosition; with no hit the soldier walks straight
        // there.
        if (s_path.status != NavMeshPathStatus.PathComplete)
        {
            Debug.DrawRay(Position, Vector3.up, Color.red, 3);
            RaycastHit hit;
            Vector3 diff = destination - Position;
            Ray ray = new Ray(Position + new Vector3(0, 1, 0), diff);
            if (Physics.Raycast(ray, out hit, diff.magnitude, 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                diff = hit.point - Position;
                var wallHitDist = diff.magnitude;
                diff /= wallHitDist;
                // Example: a wall 7 units away gives a target 5 units along the ray; a wall within
                // 2 units clamps to 0, so the target becomes the current position.
                wallHitDist = System.Math.Max(0f, wallHitDist - 2f);
                Vector3 hitPos = Position + diff * wallHitDist;
                isCalculated = NavMesh.CalculatePath(Position, hitPos, SoldiersManager.NavmeshPassableMask, s_path.NavPath);
                OffsetFromWantedPosition = destination - hitPos;
            }
            else
            {
                m_waypoints = new Vector3[1];
                m_waypoints[0] = destination;
                Destination = destination;
                return true;
            }
        }

        if (isCalculated == true && s_path.status == NavMeshPathStatus.PathComplete)
        {
            // The first corner is the start position, so it is dropped. A path of one corner keeps
            // that corner, and a path with no corners counts as a failure.
            if (s_path.corners.Length >= 2)
            {
                m_waypoints = new Vector3[s_path.corners.Length - 1];
                System.Array.Copy(s_path.corners, 1, m_waypoints, 0, s_path.corners.Length - 1);
                destination = m_waypoints[m_waypoints.Length - 1];
            }
            else if (s_path.corners.Length == 1)
            {
                m_waypoints = new Vector3[s_path.corners.Length];
                System.Array.Copy(s_path.corners, 0, m_waypoints, 0, s_path.corners.Length);
                destination = m_waypoints[m_waypoints.Length - 1];
            }
            else
            {
                m_waypoints = null;
                return false;
            }
        }
        else
        {
            m_waypoints = null;
            return false;
        }

        Destination = destination;

        return true;
    }

    /// <summary>
    /// Only drops the route; the settle point stays, so UpdatePushForce still pulls the soldier
    /// onto it.
    /// </summary>
    public override void Stop()
    {
        m_waypoints = null;
    }

    /// <summary>
    /// Dead soldiers ignore selection. The wave animation plays only on a change into selected and
    /// not during spawn; the selected texture variant appears on the next update.
    /// </summary>
    public override void Select()
    {
        if (m_animationState == AnimationState.Death)
            return;

        if (m_selected == false && GetAnimation<UnitAnimationSpawn>() == null)
            Animations.Add(new UnitAnimationWave("select", 0.1f, 0.8f, 10f));
        m_selected = true;
        m_updateTexture = true;
    }

    public override void UnSelect()
    {
        if (m_animationState == AnimationState.Death)
            return;

        m_selected = false;
        m_updateTexture = true;
    }

    /// <summary>
    /// Turns a ground direction into the heading used by SetDirection and UpdateFlagPosition. It
    /// flags a texture refresh only when the heading crosses into another bucket.
    /// </summary>
    protected virtual void LookAt(Vector3 direction, bool forceUpdate = false)
    {
        float newAngle = Mathf.Atan2(direction.x, direction.z) + CameraRotationOffset;
        // Atan2 plus the negative offset can fall below −π; adding 2π wraps it, keeping the
        // heading within about (−π, π].
        if (newAngle < -Mathf.PI)
            newAngle += 2 * Mathf.PI;
        // Truncating angle × 2.546479 toward zero buckets headings: 0.3 and −0.3 both give 0,
        // while 0.5 gives 1.
        if (forceUpdate || ((int)(m_lastAngle * 2.546479f) != (int)(newAngle * 2.546479f)))
        {
            m_updateTexture = true;
        }

        m_lastAngle = newAngle;
        LookDirection = direction;
    }

    /// <summary>
    /// Flag offset by heading sector, using the same bounds as SetDirection: 22.5°, 67.5°, 112.5°
    /// and 157.5° on either side of zero.
    /// </summary>
    public Vector3 UpdateFlagPosition()
    {
        if (m_lastAngle > 0.3926991f)
        {
            if (m_lastAngle < 1.1780972f)
            {
                return new Vector3(0.9f, 2.835f, 1.98f);
            }
            else if (m_lastAngle < 1.9634955f)
            {
                return new Vector3(0.7f, 3.005000f, 1.865f);
            }
            else if (m_lastAngle < 2.7488935f)
            {
                return new Vector3(0.84f, 2.855f, 1.98f);
            }
            else
            {
                return new Vector3(0.9f, 2.905f, 1.96f);
            }
        }

        if (m_lastAngle > -0.3926991f)
        {
            return new Vector3(0.73f, 2.925f, 1.83f);
        }
        else if (m_lastAngle > -1.1780972f)
        {
            return new Vector3(0.92f, 2.855000f, 1.91f);
        }
        else if (m_lastAngle > -1.9634955f)
        {
            return new Vector3(0.88f, 2.995f, 1.78f);
        }
        else if (m_lastAngle > -2.7488937f)
        {
            return new Vector3(0.9f, 2.925f, 1.85f);
        }
        return new Vector3(0.9f, 2.905f, 1.96f);
    }

    /// <summary>
    /// Turns m_lastAngle into one of eight direction indices and the matching DrawingDirection:
    /// positive headings give 0 to 4, negative ones 0, 7, 6, 5 and 4. Example: a heading of 1.0
    /// lies below the 67.5° bound and gives 1.
    /// </summary>
    protected void SetDirection(ref TextureInfos infos)
    {
        if (m_lastAngle >= 0)
        {
            if (m_lastAngle < 0.3926991f) // 22.5
            {
                infos.Direction = 0;
                DrawingDirection = new Vector3(1f, 0f, 1f);
            }
            else if (m_lastAngle < 1.1780972f)  // 67.5
            {
                infos.Direction = 1;
                DrawingDirection = new Vector3(1f, 0f, 0f);
            }
            else if (m_lastAngle < 1.9634955f) // 112.5
            {
                infos.Direction = 2;
                DrawingDirection = new Vector3(1f, 0f, -1f);
            }
            else if (m_lastAngle < 2.7488937f) // 157.5
            {
                infos.Direction = 3;
                DrawingDirection = new Vector3(0f, 0f, -1f);
            }
            else
            {
                infos.Direction = 4;
                DrawingDirection = new Vector3(-1f, 0f, -1f);
            }
        }
        else
        {
            if (m_lastAngle > -0.3926991f)
            {
                infos.Direction = 0;
                DrawingDirection = new Vector3(1f, 0f, 1f);
            }
            else if (m_lastAngle > -1.1780972f)
            {
                infos.Direction = 7;
                DrawingDirection = new Vector3(0f, 0f, 1f);
            }
            else if (m_lastAngle > -1.9634955f)
            {
                infos.Direction = 6;
                DrawingDirection = new Vector3(-1f, 0f, 1f);
            }
            else if (m_lastAngle > -2.7488937f)
            {
                infos.Direction = 5;
                DrawingDirection = new Vector3(-1f, 0f, 0f);
            }
            else
            {
                infos.Direction = 4;
                DrawingDirection = new Vector3(-1f, 0f, -1f);
            }
        }
    }

    /// <summary>
    /// Directions 1, 6 and 5 are drawn with the sprites of 7, 2 and 3 flipped horizontally. Returns
    /// true when the index was changed.
    /// </summary>
    protected bool IsMirror(ref TextureInfos infos)
    {
        bool mirrorV = false;
        if (infos.Direction == 1)
        {
            infos.Direction = 7;
            mirrorV = true;
        }
        else if (infos.Direction == 6)
        {
            infos.Direction = 2;
            mirrorV = true;
        }
        if (infos.Direction == 5)
        {
            infos.Direction = 3;
            mirrorV = true;
        }

        return mirrorV;
    }

    /// <summary>
    /// Chooses the sprite element for the current heading, damage, selection and team, and applies
    /// its UVs, flipped for mirrored directions.
    /// </summary>
    private void UpdateTexture()
    {
        TextureInfos infos = new TextureInfos();
        SetDirection(ref infos);

        if (this.Sprite != null)
        {
            // Fraction of full team life; for example 40 of 100 gives 0.4.
            float life = (float)Life / this.TeamInformation.Life;

            // Team 0 and team 101 soldiers with a TextureOverride skip the lookup table. They use
            // the override name plus "_000" plus the digit from s_textureDirections, found in the
            // "Soldiers" batch; a missing element leaves the current UVs.
            if (Team == 0 || Team == 101)
            {
                if (!string.IsNullOrEmpty(TextureOverride))
                {
                    CurrentTextureName = TextureOverride;
                    bool mirrored = IsMirror(ref infos);
                    CurrentTextureName = CurrentTextureName + "_000" + s_textureDirections[infos.Direction];
                    if (this.Sprite != null)
                    {
                        SpriteElement spriteElement = SpriteManager.Instance.GetSpriteBatchInfos("Soldiers").GetElement(CurrentTextureName);
                        if (spriteElement != null)
                        {
                            Rect uvs = spriteElement.UVs;

                            if (mirrored)
                            {
                                float min = uvs.xMin;
                                uvs.xMin = uvs.xMax;
                                uvs.xMax = min;
                            }

                            Sprite.SetUV(spriteElement, uvs);
                        }
                    }
                    // Returning here leaves m_updateTexture set, so UpdateInternal calls this
                    // method again on later frames.
                    return;
                }
            }

            // Leaders always use the undamaged variant. Example: 0.4 gives Damage 1, 0.8 gives
            // Damage 2, and 0.95 or more keeps 0.
            if (IsLeader == false && life < 0.5f)
            {
                infos.Damage = 1;
            }
            else if (IsLeader == false && life < 0.95f)
            {
                infos.Damage = 2;
            }

            if (m_selected == true)
            {
                infos.Selected = 1;
            }

            if (Team != 0)
            {
                infos.Team = 1;
            }

            // Checked after the non-zero team case, so the black variant overrides the red one.
            if (Team == TeamInformations.Instance.GetEnemyIndex("BlackSquad"))
            {
                infos.Team = 2;
            }

            if (this.Sprite != null)
            {
                // Same remapping as IsMirror, done inline.
                bool mirrorV = false;
                if (infos.Direction == 1)
                {
                    infos.Direction = 7;
                    mirrorV = true;
                }
                else if (infos.Direction == 6)
                {
                    infos.Direction = 2;
                    mirrorV = true;
                }
                if (infos.Direction == 5)
                {
                    infos.Direction = 3;
                    mirrorV = true;
                }

                // The combined key must have been registered in InitializeTextures.
                int spriteIndexInElements = s_textureIndexes[infos.GetValue()];
                SpriteElement sprElm = SoldiersManager.Instance.SpriteBatchInfos.Elements[spriteIndexInElements];

                Rect uvs = sprElm.UVs;
                // Swapping xMin and xMax flips the sprite horizontally.
                if (mirrorV == true)
                {
                    float min = uvs.xMin;
                    uvs.xMin = uvs.xMax;
                    uvs.xMax = min;
                }

                Sprite.SetUV(sprElm, uvs);
            }
        }
        m_updateTexture = false;
    }

    public override void ForceTextureUpdate()
    {
        UpdateTexture();
    }

    /// <summary>
    /// A hit may change the damage variant, so the texture is refreshed on the next update.
    /// </summary>
    protected override void InternalHit()
    {
        m_updateTexture = true;
    }

    /// <summary>
    /// Repeated kills are ignored once dying. The timer starts at −KillTimer, so UpdateInternal
    /// plays the sound when it reaches zero and removes the unit 0.3 seconds later, while both
    /// death animations wait KillTimer before starting.
    /// </summary>
    protected override void InternalKill()
    { 
        if (m_animationState == AnimationState.Death)
            return;

        if (Flag != null)
            Flag.renderer.enabled = false;
        m_animationState = AnimationState.Death;
        m_animationTimer = -KillTimer;
        // Existing animations are disposed and cleared, so only the death wave and fade remain.
        foreach (var anim in this.Animations)
            anim.Dispose();
        this.Animations.Clear();

        UnitAnimationWave waveAnimation = new UnitAnimationWave("death", 0.3f, 0.8f, 10f);
        waveAnimation.WaitOffset = KillTimer;
        UnitAnimationFade fadeAnimation = new UnitAnimationFade("death", 0.3f, 3f, Team != 0);
        fadeAnimation.WaitOffset = KillTimer;
        Animations.Add(waveAnimation);
        Animations.Add(fadeAnimation);

        // Player losses add a history action, decrement ScoringLevel.LocalCurrentSolidier, play
        // sounds and count a lost soldier. They also leave a splash or a dead mark, depending on
        // ExplodeOnKill.
        if (Team == 0)
        {
            GameHistoriesManager.Instance.AddLoseSoldierAction(1);

            if (ExplodeOnKill == true)
            {
                var deadSplashObject = PoolManager.Spawn("Dead", Position + new Vector3(0, 3.6f, 0) + DrawingOffset, Quaternion.Euler(30f, 45f, 0f));

                DeadSplash deadSplash = deadSplashObject.GetComponent<DeadSplash>();
                deadSplash.Initialize(GameTools.PlayerColor, 1f);
            }
            else
            {
                SoldiersManager.Instance.AddDeadMark(Position, Random.Range(3, 5), false, GameTools.PlayerColor, 11);
            }

            ScoringLevel.LocalCurrentSolidier--;

            AudioController.Play("Bark_Ply_Death_Small_Rnd");
            AudioController.Play("Gui_Npc_Death_Rnd");

            ClassicGameplay.Instance.SoldiersLost++;
        }
        else if(IsBlackSquad())
        {
            DailyQuestSingleton.Instance.PushDailyQuest("M2010", 1);
        }
    }

    /// <summary>
    /// Runs at most once every 0.1 to 0.2 seconds. A live target within shoot range is kept, or
    /// swapped for its squad leader when that leader is closer and no "Not Walkable" wall is in the
    /// way; otherwise a new target is sought.
    /// </summary>
    public override void FindTarget(List<Squad> squadsInRange)
    {
        if (TimeNextTargetCheck > Time.time)
            return;
        TimeNextTargetCheck = Time.time + UnityEngine.Random.Range(0.1f, 0.2f);

        // A target that is a leader is kept even when IsDead is set, as long as its Life is above
        // zero and its squad is not flagged KillSquad.
        if (this.Target != null && this.Target.Life > 0 && (this.Target.IsLeader || !this.Target.IsDead) && !this.Target.Squad.KillSquad)
        {
            Vector3 diffTargetLeader = this.Target.Position - this.Position;
            diffTargetLeader.y = 0;
            bool isBehindLeader = false;

            if (diffTargetLeader.sqrMagnitude < TeamInformation.ShootRange * TeamInformation.ShootRange)
            {
                if (Target != null && Target.Squad.Leader != null && Target != Target.Squad.Leader)
                {
                    Vector3 diffLeader = this.Target.Squad.Leader.Position - this.Position;
                    diffLeader.y = 0;
                    if (diffLeader.sqrMagnitude < diffTargetLeader.sqrMagnitude)
                    {
                        Ray ray = new Ray(Position, diffLeader);
                        if (!Physics.Raycast(ray, Mathf.Sqrt(diffLeader.sqrMagnitude), 1 << LayerMask.NameToLayer("Not Walkable")))
                        {
                            this.Target = this.Target.Squad.Leader;
                            isBehindLeader = true;
                        }
                    }
                }

                // Keeping the target ends the call; after a swap to the leader, the checks below
                // still run.
                if (!isBehindLeader)
                    return;
            }
        }

        // Team 0 soldiers other than mercenaries never search; they only drop a target that has
        // left shoot range or died.
        if (Team == 0 && !(this is Mercenary))
        {
            if (this.Target == null)
                return;

            Vector3 diff = this.Target.Position - this.Position;
            diff.y = 0;
            if (diff.sqrMagnitude >= TeamInformation.ShootRange * TeamInformation.ShootRange)
                this.Target = null;
            if (this.Target != null && this.Target.IsDead)
            {
                this.Target = null;
                return;
            }
        }
        else
        {
            // Other soldiers gather every unit of the squads in range and accept a unit within
            // ShootRange plus its CylinderSize that is closer than any accepted so far. The scan
            // stops at the first such non-mercenary, so only accepted mercenaries let it go on
            // looking for a closer unit.
            s_unitsToShoot.Clear();
            for (int i = 0; i < squadsInRange.Count; i++)
                s_unitsToShoot.AddRange(squadsInRange[i].Units);

            Target = null;

            Vector3 diff;
            Vector3 targetDiff = Vector3.zero;
            float bestSqrMagnitude = float.MaxValue;

            int targetsCount = s_unitsToShoot.Count;

            targetsCount = s_unitsToShoot.Count;
            for (int i = 0; i < targetsCount; ++i)
            {
                Unit curTarget = s_unitsToShoot[i];

                // && binds tighter than ||, so a leader whose Life is at or below zero is still
                // considered; null and untargetable units are skipped.
                if (curTarget == null || curTarget.IsLeader == false && curTarget.Life <= 0
                    || curTarget.Targetable == false)
                    continue;
                diff = curTarget.Position - this.Position;
                diff.y = 0;

                var sqrMagnitude = diff.sqrMagnitude;

                if (sqrMagnitude < (TeamInformation.ShootRange + curTarget.CylinderSize) * (TeamInformation.ShootRange + curTarget.CylinderSize) && sqrMagnitude < bestSqrMagnitude)
                {
                    bestSqrMagnitude = sqrMagnitude;
                    targetDiff = diff;
                    Target = curTarget;
                    if (!(Target is Mercenary))
                        break;
                }
            }

            // A target behind a "Not Walkable" wall is dropped, and the next check is delayed by
            // 0.3 seconds.
            if (Target != null)
            {
                Ray ray = new Ray(Position, targetDiff);
                if (Physics.Raycast(ray, Mathf.Sqrt(bestSqrMagnitude), 1 << LayerMask.NameToLayer("Not Walkable")))
                {
                    Target = null;
                    TimeNextTargetCheck = Time.time + 0.3f;
                } 
            }
        }
    }

    /// <summary>
    /// Returns the nearest non-null unit in leaders, measured without y, or null when the list has
    /// none.
    /// </summary>
    private Unit GetBestLeader(List<Unit> leaders)
    {
        Vector3 diff;
        Vector3 targetDiff = Vector3.zero;
        float bestSqrMagnitude = float.MaxValue;
        Unit bestLeader = null;

        for (int i = 0; i < leaders.Count; ++i)
        {
            Unit curTarget = leaders[i];

            if (curTarget == null)
                continue;
            diff = curTarget.Position - this.Position;
            diff.y = 0;

            var sqrMagnitude = diff.sqrMagnitude;

            if (sqrMagnitude < bestSqrMagnitude)
            {
                bestSqrMagnitude = sqrMagnitude;
                targetDiff = diff;
                bestLeader = curTarget;
            }
        }
        return bestLeader;
    }

    /// <summary>
    /// Fires one bullet if there is a focusable target and the soldier is not paralyzed, after
    /// checking range and line of sight to the target's hit position; a failed check clears the
    /// target. The shoot timer is reset either way.
    /// </summary>
    public override void Shoot()
    {
        if (Target != null && !IsParalyzed && Target.Focusable)
        {
            Vector3 diff = Target.GetHitPosition() - Position;
            diff.y = 0;
            if(diff.sqrMagnitude > this.TeamInformation.ShootRange * this.TeamInformation.ShootRange)
            {
                Target = null;
                return;
            }
            Ray ray = new Ray(Position, diff);
            if (Physics.Raycast(ray, Mathf.Sqrt(diff.sqrMagnitude), 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                Target = null;
                return;
            } 

            // Adds a muzzle animation only for the player's first squad, and never for
            // mercenaries, while the ShootFrequency power-up is active and power-up level index 1
            // is at least 1.
            if (GlobalsVariables.PowerUpsLevel[1] >=1
                && PowerUpsManager.Instance.PowerUpActual != PowerUpsManager.PowerUpsType.None
                && PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.ShootFrequency
                && !(this is Mercenary) && this.Squad == SoldiersManager.Instance.GetSquads(0)[0])
            {
                Animations.Add(new unitAddMuzzleAnimation("Muzzle", 0, 0.04f, 0, Color.white));
            }

            var magnitude = diff.magnitude;
            diff.Normalize();
            // The soldier faces the target's position, while the bullet direction uses its hit
            // position.
            Vector3 newDiff = (Target.Position - Position);
            newDiff.y = 0;
            LookAt(newDiff);
            Vector3 firePos = Position;
            firePos.y = 1.5f;
            // The bullet starts at height 1.5 with a random speed between BulletSpeedMin and
            // BulletSpeedMax.
            float startingSpeed = UnityEngine.Random.Range(BulletSpeedMin, BulletSpeedMax);

            // −1 is passed when the squad has no macro item information.
            int macroTileIndex = -1;
            if (this.Squad.MacroItemInformations != null)
                macroTileIndex = this.Squad.MacroItemInformations.MacroTileIndex;

            if (IsBlackSquad())
            {
                ShootManager.Instance.AddShoot(firePos, this.Team, Target, this.TeamInformation.ShootDamage, this.TeamInformation.ShootAreaDamage,
                    magnitude, diff, startingSpeed, macroTileIndex, 1f, "shootBlack");
            }
            else
            {
                ShootManager.Instance.AddShoot(firePos, this.Team, Target, this.TeamInformation.ShootDamage, this.TeamInformation.ShootAreaDamage,
                    magnitude, diff, startingSpeed, macroTileIndex, 1f, string.Empty);
            }

            if(Team == 0)
                ClassicGameplay.Instance.FireShot++;
            // Zero lets the next FindTarget call run without waiting.
            TimeNextTargetCheck = 0;
        }
        // Random delay between 0 and twice ShootRate, averaging ShootRate.
        ShootTimer = Random.Range(0, this.TeamInformation.ShootRate * 2);
    }

    /// <summary>
    /// Matches on the team information's name or on the team index registered for "BlackSquad".
    /// </summary>
    private bool IsBlackSquad()
    {
        return (this.TeamInformation.Name == "BlackSquad" || Team == TeamInformations.Instance.GetEnemyIndex("BlackSquad"));
    }

    /// <summary>
    /// Hiding the sprite also hides the flag, because UpdateInternal copies the sprite's hidden
    /// state onto the flag renderer and UpdateFlag skips while hidden.
    /// </summary>
    internal override void Hide()
    {
        this.Sprite.hidden = true;
    }

    internal override void Show()
    {
        this.Sprite.hidden = false;
    }

    /// <summary>
    /// Restores the sizes captured in Initialize.
    /// </summary>
    public void ResetSpriteSize()
    {
        m_sprite.SetSizeXY(m_xDefaultSpriteSize, m_yDefaultSpriteSize);
    }

    private int m_index;

    /// <summary>
    /// After this, SetDestination returns true without planning until an Initialize call creates a
    /// new shared path.
    /// </summary>
    public static void ResetNavMesh()
    {
        s_path = null;
    }

    /// <summary>
    /// Filled once by the first Initialize and shared by all soldiers; its keys come from
    /// TextureInfos.GetValue.
    /// </summary>
    public static Dictionary<int, int> s_textureIndexes;
}
