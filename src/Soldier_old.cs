/*
 * Drives one soldier unit: its pathfinding, per-frame movement, sprite selection, flag placement,
 * targeting, shooting and death sequence. A squad or manager calls Initialize once, then
 * UpdateInternal and LateUpdate each frame, and FindTarget and Shoot as its timers allow.
 * SetDestination fills m_waypoints, and UpdateInternal drains them one by one. Position is pulled
 * toward m_targetPosition, which itself walks along those waypoints. Any change to heading,
 * selection, damage or team only sets m_updateTexture, and the next UpdateInternal calls
 * UpdateTexture, which rebuilds the sprite UVs from a shared lookup table built once for all
 * soldiers.
 */
using Assets.Code.Gameplay.AI;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represent a Square Soldier
/// </summary>
public class Soldier_old : Unit
{
   
    #region Members

    /// <summary>
    /// The animation state.
    /// </summary>
    public enum AnimationState
    {
        None,
        Selection,
        Moving,
        EndMoving,
        Death,
        Reviving,
    }

    /// <summary>
    /// Bounds of the random bullet speed Shoot picks per shot, so bullets from one volley arrive
    /// spread over time.
    /// </summary>
    protected const float BulletSpeedMin = 40.0f;
    protected const float BulletSpeedMax = 80.0f;
    /// <summary>
    /// Added to the world heading in LookAt, so angle 0 lines up with the first texture sector of
    /// the rotated camera.
    /// </summary>
    public const float CameraRotationOffset = -0.7853982f;

    public Vector3 LookDirection;

    public override float Spacing { get { return 2.0f; } }
    public override float Radius { get { return 2.5f; } }

    private float updateTimer;
    private int indexToUpdate;

    public string CurrentTextureName;

    private TweenScale m_tweenScale;
    protected int m_sortingOffset;

    // Temporary data
    protected static readonly List<Unit> s_unitsToShoot = new List<Unit>();
    /// <summary>
    /// Maps a Direction index (0..7) to the frame digit appended to TextureOverride names; for
    /// example Direction 3 yields "_0001".
    /// </summary>
    private static int[] s_textureDirections = new int[8]{ 6, 7, 8, 1, 2, 3, 4, 5 };
    /// <summary>
    /// Indexed by the same Direction as TextureInfos. Because it is a static initializer,
    /// SoldiersManager.Instance must already exist the first time this class is touched.
    /// </summary>
    private static string[] s_textureNames = new string[8]
    {
        SoldiersManager.Instance.TextureTopName, 
        SoldiersManager.Instance.TextureTopLeftName, 
        SoldiersManager.Instance.TextureLeftName, 
        SoldiersManager.Instance.TextureBottomLeftName, 
        SoldiersManager.Instance.TextureBottomName, 
        SoldiersManager.Instance.TextureBottomRightName, 
        SoldiersManager.Instance.TextureRightName, 
        SoldiersManager.Instance.TextureTopRightName
    };

    /// <summary>
    /// One path object shared by every soldier; SetDestination copies its corners into m_waypoints
    /// right away, before another soldier reuses it.
    /// </summary>
    private static NavMeshPathWrapper s_path;

    /// <summary>
    /// Incremented once per Initialize to give each soldier its own m_index.
    /// </summary>
    private static int s_globalIndex;
    private int m_index;
    private bool m_selected;
    private Sprite m_sprite;

    private float m_xDefaultSpriteSize;
    private float m_yDefaultSpriteSize;
    private bool m_updateTexture;

    /// <summary>
    /// Death is set by InternalKill and makes UpdateInternal, Select and UnSelect skip their normal
    /// work.
    /// </summary>
    protected AnimationState m_animationState;
    /// <summary>
    /// Counts up from -KillTimer during death, so zero marks the end of the kill delay.
    /// </summary>
    private float m_animationTimer = 0.0f;

    protected bool m_moveAnimationEnabled = true;

    /// <summary>
    /// Remaining path corners. Null means no destination, and both HasDestination and the movement
    /// branch of UpdateInternal depend on that.
    /// </summary>
    protected Vector3[] m_waypoints;
    private int m_currentWaypoint;
    /// <summary>
    /// Heading in radians, kept in [-PI, PI) by LookAt. It starts at float.MaxValue, which
    /// UpdateTexture treats as Direction 4 and UpdateFlagPosition treats as its default offset.
    /// </summary>
    protected float m_lastAngle;

    /// <summary>
    /// Random phase for the "move" wave animation so soldiers of a squad don't bob in sync.
    /// </summary>
    private float m_randomMoveOffset;
    /// <summary>
    /// Speed multiplier used while walking a detour; it is reset to 1 once m_boostIndex counts down
    /// to zero as waypoints are reached.
    /// </summary>
    private float m_speedBoost = 1.0f;

    /// <summary>
    /// Point that walks along the waypoints at soldier speed. UpdatePushForce then eases Position
    /// toward it, which smooths collisions and pushes.
    /// </summary>
    private Vector3 m_targetPosition;
    private int m_boostIndex;

    private float m_avoidanceTimer;

    #endregion

    #region Properties

    public Sprite Sprite { get { return m_sprite; } }
    /// <summary>
    /// True for an empty waypoint array as well, unlike IsMoving.
    /// </summary>
    public override bool HasDestination { get { return m_waypoints != null;  } }
    public override Vector3 TargetPosition { get { return m_targetPosition; } set { m_targetPosition = value; } }

    #endregion


    /// <summary>
    /// Must run before the first UpdateInternal: it builds the shared texture table and path on
    /// first use, captures the default sprite size for ResetSpriteSize, queues the spawn animation
    /// and creates the sprite.
    /// </summary>
    public override void Initialize()
    {
        if (s_textureIndexes == null)
        {
            InitializeTextures();
        }

        if (s_path == null)
        {
            s_path = new NavMeshPathWrapper();
        }

        m_index = s_globalIndex++;
		m_targetPosition = Position;

		m_xDefaultSpriteSize = UnitSizeX;
		m_yDefaultSpriteSize = UnitSizeY;
		m_lastAngle = float.MaxValue;
		// Random phase in [0, 2PI) handed to the move wave animation.
		m_randomMoveOffset = UnityEngine.Random.Range(0.0f, Mathf.PI * 2.0f);

		// While this spawn animation exists, UpdateInternal returns early and Select adds no
		// "select" wave.
		UnitAnimationSpawn animation_0 = new UnitAnimationSpawn("spawn", 0.1f, 6.0f);
		animation_0.WaitOffset = 0.3f;
		Animations.Add(animation_0);

		Squad.m_waitForMove = 0.7f;

		// Cast to UnityEngine.Object so Unity's overloaded null check also treats a destroyed flag
		// as missing.
		if ((UnityEngine.Object)Flag != (UnityEngine.Object)null)
		{
			m_tweenScale = Flag.GetComponent<TweenScale>();
			m_tweenScale.enabled = true;
			UpdateFlag();
		}

		InitializeSprite();
    }

    private static Dictionary<int, int> s_textureIndexes;
    /// <summary>
    /// Packs the four sprite variant choices into one decimal key: Direction in the ones digit,
    /// Damage in the tens, Selected in the hundreds and Team in the thousands. For example
    /// Direction 3, Damage 2, Selected 1, Team 1 gives 1213.
    /// </summary>
    private struct TextureInfos
    {
        public int Direction;
        public int Damage;
        public int Selected;
		public int Team;

        public int GetValue()
        {
            return Direction
                + Damage * 10
                + Selected * 100
				+ Team * 1000;
        }
    }

    /// <summary>
    /// Fills s_textureIndexes with 3 teams x 2 selection states x 3 damage levels x 8 directions =
    /// 144 atlas indexes, so UpdateTexture can turn a TextureInfos key into a sprite element
    /// without string work each frame.
    /// </summary>
    private void InitializeTextures()
    {
        var textureInfos = new TextureInfos();

        s_textureIndexes = new Dictionary<int, int>();
        for (int t = 0; t < 3; ++t)
        {
            for (int i = 0; i < 2; ++i)
            {
                for (int f = 0; f < 3; ++f)
                {
                    for (int j = 0; j < 8; ++j)
                    {
                        // Names are built as base + damage suffix + optional "_s" + optional team
                        // suffix, in that order; the atlas entries must follow the same order or
                        // the lookup misses.
                        string textureToFind = s_textureNames[j];

                        // f doubles as TextureInfos.Damage, so "_d" is the below-half-life variant
                        // and "_b" is the 50% to 95% variant that UpdateTexture picks.
                        if (f == 1)
                            textureToFind += "_d";
                        else if (f == 2)
                            textureToFind += "_b";
                        else
                            textureToFind += "_a";

                        if (i == 1)
                            textureToFind += "_s";

                        if (t == 1)
                            textureToFind += "_r";
						else if (t == 2)
							textureToFind += "_black";

                        int index = SoldiersManager.Instance.SpriteBatchInfos.Atlas.GetIndexByName(textureToFind);

                        textureInfos.Damage = f;
                        textureInfos.Direction = j;
                        textureInfos.Selected = i;
						textureInfos.Team = t;

                        // Add throws on a duplicate key, which is why this only runs while
                        // s_textureIndexes is null.
                        s_textureIndexes.Add(textureInfos.GetValue(), index);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Registers this soldier's sprite in the shared batch at its spawn position and anchors it at
    /// the bottom, so Position is the sprite's feet.
    /// </summary>
    private void InitializeSprite()
    {
        m_updateTexture = true;

        m_sprite = SoldiersManager.Instance.SpriteBatchInfos.AddSprite(UnitSizeX, UnitSizeY, "soldat_static0001_a_r", Position);
        Sprite.Anchor = global::Sprite.EnumAnchor.Bottom;
        // Starts fully transparent (alpha 0).
        Sprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
        SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.UpdateBounds();

        if (m_updateTexture)
        {
            UpdateTexture();
        }

        // Sorts isometrically: larger x+z draws behind, and x-z breaks ties inside the same
        // diagonal. For example Position (1,0,2) with no offset gives -(3*1000 + (1-2)) = -2999,
        // plus m_sortingOffset.
        Sprite.SetDrawLayer(-(int)((Position.x + Position.z + DrawingOffset.x + DrawingOffset.z) * 1000.0f + Position.x - Position.z + DrawingOffset.x - DrawingOffset.z) + m_sortingOffset);
    }

    /// <summary>
    /// Clears any path, then places the drawn position at position + DrawingOffset while the follow
    /// point sits at the raw position, so UpdatePushForce eases between the two.
    /// </summary>
    public override void InitializePosition(Vector3 position)
    {
        Stop();
        Position = position + DrawingOffset;
        m_targetPosition = position;
		Destination = Position;
    }
    
    /// <summary>
    /// Leader life is applied last, so it wins over the regular life; a special unit that isn't a
    /// leader keeps its current Life.
    /// </summary>
    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        if (!IsSpecialUnit)
        {
            Life = teamInfos.Life;
        }
        
        if (IsLeader)
        {
            Life = teamInfos.LeaderLife;
        }

        m_updateTexture = true;
    }

    /// <summary>
    /// Applies the life values first, then keeps teaminfos as this soldier's own team data.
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
    /// Per-frame update. The return value is true while dying, spawning or told to stop, and
    /// otherwise tells whether waypoints remain.
    /// </summary>
    public override bool UpdateInternal(bool stopMove)
    {
		updateTimer += Time.deltaTime;
        indexToUpdate = (indexToUpdate + 1) % 2;
        bool isToUpdate = (((Index + indexToUpdate) % 2) == 0);
		updateTimer = Time.deltaTime;

        // Iterates backwards so RemoveAt doesn't skip the next animation.
        for (int i = Animations.Count - 1; i >= 0; i--)
        {
            if (!Animations[i].Update(this, updateTimer))
            {
                Animations.RemoveAt(i);
            }
        }

		if(Flag != null) {
			Flag.renderer.enabled = !Sprite.hidden;
		}

        // Dying soldiers skip movement and targeting and only advance the death timer until the
        // sprite is removed.
        if (m_animationState == AnimationState.Death)
        {
            if (Flag != null) {
				Flag.renderer.enabled = false;
			}

            // True on exactly one frame: the one where the timer first reaches zero after the
            // -KillTimer delay. For example with KillTimer 0.5 and dt 0.02, that is the frame
            // where the timer reaches 0.0.
            if (m_animationTimer >= 0.0f && m_animationTimer - Time.deltaTime < 0.0f)
            {
                if(Team != 0) {
                    AudioController.Play("Gui_Npc_Death_Rnd");
                }
            }

            // 0.3 s after the kill delay, enemy kills reward the player gauge, then the sprite
            // leaves the batch and the unit is destroyed.
            if (m_animationTimer > 0.3f)
            {
                if (Team != 0 && GiveReserve)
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

		if(GetAnimation<UnitAnimationSpawn>() != null) {
			return true;
		}

		if (stopMove)
		{
			return true;
		}
		
		// Applies push or the follow spring before the waypoint step moves m_targetPosition this
		// frame.
		UpdatePushForce(updateTimer);
        
        updateTimer = 0.0f;
        
        float distanceFromTargetSquared = 0.0f;
        if (Target != null)
        {
            distanceFromTargetSquared = (Position - Target.Position).sqrMagnitude;
        }

        // Half the shoot range is used here. For example ShootRange 20 means within 10 units. With
        // no Target the squared distance stays 0, so this is true.
        bool isTargetInShootRange = distanceFromTargetSquared <= TeamInformation.ShootRange / 2.0f * TeamInformation.ShootRange / 2.0f;

        // Stops moving once the squad's chosen target squad is within half range, unless that
        // squad is flagged KillSquad.
        if (Squad.TargetSquad != null && Target != null && Target.Squad == Squad.TargetSquad && isTargetInShootRange && !Target.Squad.KillSquad)
        {
            Stop();
        }

        // Soldiers set to stop to fire stay put while a target exists but isn't within half range;
        // otherwise they walk.
        if ((!TeamInformation.StopToFire || Target == null || isTargetInShootRange) && m_waypoints != null)
        {
            if (m_currentWaypoint >= m_waypoints.Length)
            {
                m_waypoints = null;
                m_currentWaypoint = 0;
            }
            else
            {
                // Keeps a single looping "move" wave alive by pushing its end 0.1 s past its timer
                // each frame. Another wave, such as "select", is left running instead.
                if (m_moveAnimationEnabled)
                {
                    UnitAnimationWave animation_wave = GetAnimation<UnitAnimationWave>();
                    if (animation_wave == null)
                    {
                        Animations.Add(new UnitAnimationWave("move", 0.1f, 0.3f, 10.0f, m_randomMoveOffset));
                    }
                    else if (animation_wave.Name == "move")
                    {
                        animation_wave.TimeEnd = animation_wave.Timer + 0.1f;
                    }
                }

                // Where to draw soldiers
                Vector3 destination = m_waypoints[m_currentWaypoint];
                // Position steps straight at the current waypoint, facing it, and snaps onto it
                // when one step would overshoot.
                Vector3 angle = destination - Position;
                angle.y = 0.0f;
                float distanceSqtr = angle.sqrMagnitude;
                // For example SoldierSpeed 10, dt 0.02 and boost 1 give 0.2 units, so the soldier
                // snaps once it is within 0.2 (0.04 squared).
                float speed = TeamInformation.SoldierSpeed * Time.deltaTime * m_speedBoost;
                if (distanceSqtr > speed * speed)
                {
                    float multiplier = speed / Mathf.Sqrt(distanceSqtr);
                    Position.x += multiplier * angle.x;
                    Position.y = 0.0f;
                    Position.z += multiplier * angle.z;
                    LookAt(angle);
                }
                else
                {
                    Position.x = destination.x;
                    Position.y = 0.0f;
                    Position.z = destination.z;
                }

                // Where each soldier should move towards
                angle = destination - m_targetPosition;
                angle.y = 0.0f;
                distanceSqtr = angle.sqrMagnitude;
                // m_targetPosition advances at the same speed, and only its arrival moves the path
                // on to the next waypoint.
                speed = TeamInformation.SoldierSpeed * Time.deltaTime * m_speedBoost;
                if (distanceSqtr > speed * speed)
                {
                    float multiplier = speed / Mathf.Sqrt(distanceSqtr);
                    m_targetPosition = new Vector3(m_targetPosition.x + multiplier * angle.x, Position.y, m_targetPosition.z + multiplier * angle.z);
                }
                else
                {
					m_targetPosition = destination;
                    m_currentWaypoint++;
                    // Counts down the waypoints of a detour; the boost returns to normal after the
                    // second one.
                    m_boostIndex--;
                    if (m_boostIndex == 0)
                    {
                        m_speedBoost = 1.0f;
                    }

                    // DestinationReached fires once, on the frame the last waypoint is consumed.
                    if (m_currentWaypoint >= m_waypoints.Length)
                    {
                        m_waypoints = null;
                        DestinationReached();
                    }
                }
            }

            // Reports per soldier, so the last soldier updated this frame sets the squad flag.
            Squad.IsStoppedToFire = false;
        }
        else
        {
            Squad.IsStoppedToFire = true;
        }

        Sprite.SetPosition(Position + DrawingOffset, false);

        // Fake sorting by z
        Sprite.SetDrawLayer(-(int)((Position.x + Position.z + DrawingOffset.x + DrawingOffset.z) * 1000.0f + Position.x - Position.z + DrawingOffset.x - DrawingOffset.z) + m_sortingOffset);
        if (Flag != null)
        {
            UpdateFlag();
        }

        if (m_updateTexture)
        {
            UpdateTexture();
        }

        // Reflects state after this frame's step, so a soldier that just arrived returns false.
        return m_waypoints != null;
    }

    /// <summary>
    /// Hook for subclasses, called right after the final waypoint is consumed.
    /// </summary>
    protected virtual void DestinationReached()
    {
    }

    /// <summary>
    /// Every 0.3 to 0.6 s it casts 10 units toward the current waypoint on the "Avoid" layer. On a
    /// hit it inserts two detour points: one sideways from the hit by three collider radii, then
    /// one three radii past it along the path.
    /// </summary>
    private void UpdateWallAvoidance()
    {
        m_avoidanceTimer -= Time.deltaTime;
        if (m_avoidanceTimer > 0.0f) return;

        m_avoidanceTimer = UnityEngine.Random.Range(0.3f, 0.6f);

        Vector3 destination = m_waypoints[m_currentWaypoint];
        Vector3 direction = destination - Position;
        direction.y = 0.0f;
        direction.Normalize();

        RaycastHit hit;
        Ray ray = new Ray(this.Position, direction);

        if (Physics.Raycast(ray, out hit, 10.0f, 1 << LayerMask.NameToLayer("Avoid")))
        {
            Debug.DrawLine(Position, Position + direction * 10.0f, Color.red, 0.5f);

            CapsuleCollider avoidCollider = hit.collider as CapsuleCollider;

            List<Vector3> path = new List<Vector3>(m_waypoints);
            path.Insert(m_currentWaypoint, hit.point + new Vector3(-direction.z, 0.0f, direction.x) * avoidCollider.radius * 3.0f);
            path.Insert(m_currentWaypoint + 1, hit.point + direction * avoidCollider.radius * 3.0f);

            Debug.DrawLine(Position, path[m_currentWaypoint], Color.green, 0.5f);
            Debug.DrawLine(path[m_currentWaypoint], path[m_currentWaypoint + 1], Color.green, 0.5f);

            m_waypoints = path.ToArray();

            float totalAvoidingDistance = Vector3.Distance(Position, path[m_currentWaypoint]) + Vector3.Distance(path[m_currentWaypoint], path[m_currentWaypoint + 1]);
            float normalDistance = Vector3.Distance(Position, path[m_currentWaypoint + 1]);

            m_boostIndex = 2;
            // Scales speed by detour length over straight length so the detour takes about as long
            // as the direct walk. For example legs of 4 and 4 against a direct 6 give a boost of
            // 1.33.
            m_speedBoost = totalAvoidingDistance / normalDistance;
        }
    }

    /// <summary>
    /// Mirrors and places the flag according to whether the squad's last destination lies further
    /// along x-z than its center of mass; the 0.1 margin keeps it from flipping when they are
    /// almost equal.
    /// </summary>
    private void UpdateFlag()
    {
        if (Sprite != null && Sprite.hidden)
            return;

        float rightToLooksAt = Squad.LastDestination.x - Squad.LastDestination.z;
        float rightOfComAt = Squad.CenterOfMass.x - Squad.CenterOfMass.z;

        if (rightToLooksAt - rightOfComAt > 0.1f)
        {
            // While the scale tween runs, only its endpoints are mirrored (it grows from zero
            // height) so it isn't overridden mid-tween.
            if (!m_tweenScale.enabled)
            {
                Flag.transform.localScale = new Vector3(-0.9f, 0.9f, 0.9f);
            }
            else
            {
                m_tweenScale.from = new Vector3(-0.9f, 0.0f, 0.9f);
                m_tweenScale.to = new Vector3(-0.9f, 0.9f, 0.9f);
            }
            Flag.transform.position = FlagOffset + Position + UpdateFlagPosition() + new Vector3(0, -2.0827918f, 0);
        }
        else
        {
            if (!m_tweenScale.enabled)
            {
                Flag.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
            else
            {
                m_tweenScale.from = new Vector3(0.9f, 0.0f, 0.9f);
                m_tweenScale.to = new Vector3(0.9f, 0.9f, 0.9f);
            }
            Flag.transform.position = FlagOffset + Position + UpdateFlagPosition() + new Vector3(0.98f, -1.9827919f, -1.06f);
        }
        // FlagOffset is consumed here, so an offset set elsewhere applies to one placement only.
        FlagOffset = Vector3.zero;
    }
    
    /// <summary>
    /// An active PushForce moves the soldier at Direction units per second until its timer goes
    /// negative. Otherwise a spring pulls Position toward m_targetPosition.
    /// </summary>
    private void UpdatePushForce(float deltaTime)
    {
        if (PushForce != null)
        {
            PushForce.Timer -= deltaTime;
            Position += PushForce.Direction * deltaTime;

            if (PushForce.Timer < 0.0f)
            {
                PushForce = null;
            }
        }
        else
        {
            float deceleration = deltaTime * 8.0f;
            // 0.04 is 0.2 units squared.
            if (GenericTool.GetDistanceWithoutYSq(m_targetPosition, Position) < 0.04f)
            {
                //pour pas boucler a l'infini sur un lerp de deux valeurs trop proches
                GenericTool.SetXZ(Position, m_targetPosition);
            }
            else
            {
                Vector3 direction = m_targetPosition - Position;
                direction.y = 0.0f;
                // The step grows with the squared gap and is capped at 20. For example a gap of 1,
                // dt 0.02 and PushBackSpeed 1 give 1 * 0.16 = 0.16 units.
                float magnitude = Mathf.Min(20.0f, direction.sqrMagnitude * deceleration * TeamInformation.PushBackSpeed);
                Position += magnitude * direction.normalized;
            }
        }
    }

    /// <summary>
    /// Requires a non-null, non-empty path, unlike HasDestination.
    /// </summary>
    public override bool IsMoving()
    {
        return (m_waypoints != null && m_waypoints.Length > 0);
    }

    /// <summary>
    /// Plans a path and fills m_waypoints. On success destination is rewritten to the point
    /// actually reached. False means no usable path, and the waypoints are cleared. A unit that
    /// can't move reports true and changes nothing.
    /// </summary>
    public override bool SetDestination(ref Vector3 destination)
    {
        if (!CanMove)
        {
            return true;
        }

        OffsetFromWantedPosition = Vector3.zero;

        m_currentWaypoint = 0;
        // Clears the shared path object so corners left by another soldier aren't reused.
        s_path.ClearCorners();

        // Non-player squads with no AI tree, or flagged to skip pathfinding, walk in a straight
        // line to the goal.
        if (Team != 0)
		{
			if (Squad.AITree == null || Squad.ForceDontUsePathfinding)
			{
				m_waypoints = new Vector3[1];
				m_waypoints[0] = destination;
				Destination = destination;
                return true;
			}
		}

        bool sucess;
        // During a boss fight the navmesh isn't queried; a straight two-corner path is built
        // instead.
        if (!BossGeneric.IsBossFighting)
        {
            sucess = NavMesh.CalculatePath(this.Position, destination, SoldiersManager.NavmeshPassableMask, s_path.NavPath);
        }
        else
        {
            sucess = true;
            s_path = new NavMeshPathWrapper(new[] { this.Position, destination }, NavMeshPathStatus.PathComplete);
        }

        // For an incomplete path, a ray 1 unit above the ground looks for a "Not Walkable"
        // obstacle. If one is found, the path is replanned to a point short of it; if none is
        // found, the soldier walks straight.
        if (s_path.status != NavMeshPathStatus.PathComplete)
        {
            Debug.DrawRay(this.Position, Vector3.up, Color.red, 3.0f);

            RaycastHit hit;
            Vector3 direction = destination - this.Position;
            Ray ray = new Ray(this.Position + new Vector3(0, 1, 0), direction);
            if (Physics.Raycast(ray, out hit, direction.magnitude, 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                direction = hit.point - this.Position;
                float length = direction.magnitude;
                direction /= length;
                // Stops 2 units short of the obstacle, clamped at 0. For example a hit 7 units
                // away targets 5 units out, and the missing 2 units plus the rest go to
                // OffsetFromWantedPosition.
                length = Math.Max(0.0f, length - 2.0f);
                Vector3 destinationAligned = this.Position + direction * length;

                sucess = NavMesh.CalculatePath(this.Position, destinationAligned, SoldiersManager.NavmeshPassableMask, s_path.NavPath);
                OffsetFromWantedPosition = destination - destinationAligned;
            }
            else
            {
                m_waypoints = new Vector3[1];
                m_waypoints[0] = destination;
                Destination = destination;
                return true;
            }
        }

        if (sucess && s_path.status == NavMeshPathStatus.PathComplete)
        {
            // The first corner is the start position, so it is dropped. For example corners [P, A,
            // B] give waypoints [A, B] and destination B.
            if (s_path.corners.Length >= 2)
            {
                m_waypoints = new Vector3[s_path.corners.Length - 1];
                Array.Copy(s_path.corners, 1, m_waypoints, 0, s_path.corners.Length - 1);
                destination = m_waypoints[m_waypoints.Length - 1];
            }
            else if (s_path.corners.Length == 1)
            {
                m_waypoints = new Vector3[s_path.corners.Length];
                Array.Copy(s_path.corners, 0, m_waypoints, 0, s_path.corners.Length);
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
  

    public override void Stop()
    {
        m_waypoints = null;
    }

    /// <summary>
    /// Adds the "select" wave only on a transition from unselected, and not while spawning; the
    /// texture switches to the selected variant on the next update.
    /// </summary>
    public override void Select()
    {
        if (m_animationState == AnimationState.Death)
        {
            return;
        }

        if (!m_selected && GetAnimation<UnitAnimationSpawn>() == null)
        {
            Animations.Add(new UnitAnimationWave("select", 0.1f, 0.8f, 10.0f));
        }

        m_selected = true;

        m_updateTexture = true;
    }

    public override void UnSelect()
    {
        if (m_animationState == AnimationState.Death)
        {
            return;
        }

        m_selected = false;

        m_updateTexture = true;
    }

    /// <summary>
    /// Converts a direction to a camera-relative heading and flags a texture refresh only when the
    /// heading enters a new PI/8 band (multiplying by 8/PI gives the band number), so small turns
    /// don't rebuild UVs.
    /// </summary>
    protected void LookAt(Vector3 direction, bool forceUpdate = false)
    {
        float angle = Mathf.Atan2(direction.x, direction.z) + CameraRotationOffset;

        // Atan2 minus PI/4 lies in [-5PI/4, PI]; adding 2PI to values below -PI folds them into
        // [3PI/4, PI].
        if (angle < -Mathf.PI)
        {
            angle += Mathf.PI * 2.0f;
        }

        if (forceUpdate || (int)(m_lastAngle * 2.54647898674f) != (int)(angle * 2.54647898674f))
        {
            m_updateTexture = true;
        }

        m_lastAngle = angle;
        LookDirection = direction;
    }

    /// <summary>
    /// Returns the flag offset for the eight 45-degree sectors of m_lastAngle. Headings near +/-PI,
    /// and the initial MaxValue, take the final default.
    /// </summary>
    public Vector3 UpdateFlagPosition()
    {
        if (m_lastAngle > 0.3926991f)
        {
            if (m_lastAngle < 1.1780972f) { return new Vector3(0.9f, 2.835f, 1.98f); }

            if (m_lastAngle < 1.9634955f) { return new Vector3(0.7f, 3.005f, 1.865f); }

            if (m_lastAngle < 2.7488935f) { return new Vector3(0.84f, 2.855f, 1.98f); }
        }
        else
        {
            if (m_lastAngle > -0.3926991f) { return new Vector3(0.73f, 2.925f, 1.83f); }

            if (m_lastAngle > -1.1780972f) { return new Vector3(0.92f, 2.855f, 1.91f); }

            if (m_lastAngle > -1.9634955f) { return new Vector3(0.88f, 2.995f, 1.78f); }

            if (m_lastAngle > -2.7488937f) { return new Vector3(0.9f, 2.925f, 1.85f); }
        }
        return new Vector3(0.9f, 2.905f, 1.96f);
    }

    #region texture

    /// <summary>
    /// Resolves m_lastAngle into one of eight 45-degree sectors centered on multiples of PI/4, sets
    /// DrawingDirection to match, then picks the sprite UVs either from TextureOverride or from the
    /// shared variant table.
    /// </summary>
    private void UpdateTexture()
    {
        TextureInfos textureInfos = new TextureInfos();

        if (m_lastAngle >= 0.0f)
        {
            if (m_lastAngle < 0.3926991f)
            {
                textureInfos.Direction = 0;
                DrawingDirection = new Vector3(1.0f, 0.0f, 1.0f);
            }
            else if (m_lastAngle < 1.1780972f)
            {
                textureInfos.Direction = 1;
                DrawingDirection = new Vector3(1.0f, 0.0f, 0.0f);
            }
            else if (m_lastAngle < 1.9634955f)
            {
                textureInfos.Direction = 2;
                DrawingDirection = new Vector3(1.0f, 0.0f, -1.0f);
            }
            else if (m_lastAngle < 2.7488937f)
            {
                textureInfos.Direction = 3;
                DrawingDirection = new Vector3(0.0f, 0.0f, -1.0f);
            }
            else
            {
                textureInfos.Direction = 4;
                DrawingDirection = new Vector3(-1.0f, 0.0f, -1.0f);
            }
        }
        else
        {
            if (m_lastAngle > -0.3926991f)
            {
                textureInfos.Direction = 0;
                DrawingDirection = new Vector3(1.0f, 0.0f, 1.0f);
            }
            else if (m_lastAngle > -1.1780972f)
            {
                textureInfos.Direction = 7;
                DrawingDirection = new Vector3(0.0f, 0.0f, 1.0f);
            }
            else if (m_lastAngle > -1.9634955f)
            {
                textureInfos.Direction = 6;
                DrawingDirection = new Vector3(-1.0f, 0.0f, 1.0f);
            }
            else if (m_lastAngle > -2.7488937f)
            {
                textureInfos.Direction = 5;
                DrawingDirection = new Vector3(-1.0f, 0.0f, 0.0f);
            }
            else
            {
                textureInfos.Direction = 4;
                DrawingDirection = new Vector3(-1.0f, 0.0f, -1.0f);
            }
        }

        if (Sprite != null)
        {
            float life = (float)Life / (float)TeamInformation.Life;

			// Team 0 and team 101 can use a named override set instead of the damage, selection
			// and team variants.
			if (Team == 0 || Team == 101)
			{
				if (!string.IsNullOrEmpty(TextureOverride))
				{
					CurrentTextureName = TextureOverride;
					// Directions 1, 6 and 5 reuse the art of 7, 2 and 3 with U mirrored. After
					// remapping only 0, 2, 3, 4 and 7 are looked up.
					bool flip = false;
					//update allow to choose sprite direction set
					if (textureInfos.Direction == 1)
					{
						textureInfos.Direction = 7;
						flip = true;
					}
					else if (textureInfos.Direction == 6)
					{
						textureInfos.Direction = 2;
						flip = true;
					}
					if (textureInfos.Direction == 5)
					{
						textureInfos.Direction = 3;
						flip = true;
					}
					// Frame suffix from s_textureDirections. For example Direction 0 gives
					// TextureOverride + "_0006".
					CurrentTextureName += "_000" + s_textureDirections[textureInfos.Direction];


					if (Sprite != null)
					{
						SpriteElement spriteElement = SpriteManager.Instance.GetSpriteBatchInfos("Soldiers").GetElement(CurrentTextureName);

						if (spriteElement != null)
						{

							Rect uvsWithType = spriteElement.UVs;
							if (flip) {
								float tmp = uvsWithType.xMin;
								uvsWithType.xMin = uvsWithType.xMax;
								uvsWithType.xMax = tmp;
							}
							Sprite.SetUV(spriteElement, uvsWithType);
						}
					}

					
					// Returns before resetting m_updateTexture, so an overridden soldier refreshes
					// again on every update.
					return;
				}
			}

            // Leaders always show the undamaged art. Others below 50% of team life use damage
            // level 1, and below 95% use level 2.
            if (!IsLeader && life < 0.5f)
            {
                textureInfos.Damage = 1;
            }
            else if (!IsLeader && life < 0.95f)
            {
                textureInfos.Damage = 2;
            }

            if (m_selected) 
            {
                textureInfos.Selected = 1;
            }

			if (Team != 0) {
				textureInfos.Team = 1;
			}

			// Checked after the team-1 rule, so the black squad ends up with team variant 2.
			if (Team == TeamInformations.Instance.GetEnemyIndex("BlackSquad")) {
				textureInfos.Team = 2;
			}
			

            if (Sprite != null)
            {

                bool flip = false;
                //update allow to choose sprite direction set
                if (textureInfos.Direction == 1)
                {
                    textureInfos.Direction = 7;
                    flip = true;
                }
                else if (textureInfos.Direction == 6)
                {
                    textureInfos.Direction = 2;
                    flip = true;
                }
                if (textureInfos.Direction == 5)
                {
                    textureInfos.Direction = 3;
                    flip = true;
                }


                // For example a selected, undamaged team-0 soldier facing sector 1 is remapped to
                // Direction 7 with flip, giving key 107.
                int index = s_textureIndexes[textureInfos.GetValue()];

                SpriteElement spriteElement = SoldiersManager.Instance.SpriteBatchInfos.Elements[index];

                Rect uvsWithType = spriteElement.UVs;
                if (flip)
                {
                    float tmp = uvsWithType.xMin;
                    uvsWithType.xMin = uvsWithType.xMax;
                    uvsWithType.xMax = tmp;
                }

                Sprite.SetUV(spriteElement, uvsWithType);
            }
        }

        m_updateTexture = false;
    }

    #endregion

    /// <summary>
    /// Rebuilds UVs now rather than waiting for the next UpdateInternal.
    /// </summary>
    public override void ForceTextureUpdate()
    {
        UpdateTexture();
    }

    #region Hit Behaviour

    protected override void InternalHit()
    {
        m_updateTexture = true;
    }

    /// <summary>
    /// Runs once per death; later calls return at the guard. It replaces every running animation
    /// with the death wave and fade, delayed by KillTimer, and starts the timer UpdateInternal uses
    /// to remove the soldier.
    /// </summary>
    protected override void InternalKill()
    {
        if (m_animationState == AnimationState.Death)
        {
            return;
        }


        if (Flag != null)
        {
            Flag.renderer.enabled = false;
        }

        m_animationState = AnimationState.Death;
        // Negative start makes the timer cross zero exactly when the KillTimer delay ends.
        m_animationTimer = -KillTimer;

        foreach (UnitAnimation animation in Animations)
        {
            animation.Dispose();
        }

        Animations.Clear();

        UnitAnimationWave animation_wave = new UnitAnimationWave("death", 0.3f, 0.8f, 10.0f);
        animation_wave.WaitOffset = KillTimer;

        UnitAnimationFade animation_fade = new UnitAnimationFade("death", 0.3f, 3.0f, this.Team != 0);
        animation_fade.WaitOffset = KillTimer;

        Animations.Add(animation_wave);
        Animations.Add(animation_fade);

        // Player losses are recorded, splash an effect above the body and lower the live soldier
        // count.
        if (Team == 0)
        {
            GameHistoriesManager.Instance.AddLoseSoldierAction(1);

            var go = PoolManager.Spawn("Dead", Position + new Vector3(0, 3.6f, 0) + DrawingOffset,
                Quaternion.Euler(30, 45, 0));
            go.GetComponent<DeadSplash>().Initialize(GameTools.PlayerColor, 1f);
            ScoringLevel.LocalCurrentSolidier--;
            AudioController.Play("Bark_Ply_Death_Small_Rnd");
        }
        else if (IsBlackSquad())
        {
            DailyQuestSingleton.Instance.PushDailyQuest("M2010", 1);
        }

	}

    #endregion

    #region Attack Behaviour

    /// <summary>
    /// Throttled to one check every 0.1 to 0.2 s. Shoot resets the throttle so the next call
    /// re-checks at once.
    /// </summary>
    public override void FindTarget(List<Squad> squadsInRange)
    {
        if (TimeNextTargetCheck > Time.time)
        {
            return;
        }

        TimeNextTargetCheck = Time.time + UnityEngine.Random.Range(0.1f, 0.2f);

        // A still-valid target within full ShootRange is kept, except that it switches to that
        // squad's leader when the leader is closer and has a clear line.
        if (Target != null && Target.Life > 0 && (Target.IsLeader || !Target.IsDead) && !Target.Squad.KillSquad)
        {
            Vector3 newDirection = Target.Position - Position;
            newDirection.y = 0.0f;
            bool targetChanged = false;
            if (newDirection.sqrMagnitude < TeamInformation.ShootRange * TeamInformation.ShootRange)
            {
                // On vérifie que la cible actuelle n'est pas un soldat / le chef est plus proche
                if (Target != null && Target.Squad.Leader != null && Target != Target.Squad.Leader)
                {
                    // On vérifie que le chef peut être tiré en ligne droite.
                    Vector3 leaderDirection = Target.Squad.Leader.Position - Position;
                    leaderDirection.y = 0.0f;
                    if (leaderDirection.sqrMagnitude < newDirection.sqrMagnitude)
                    {
                        Ray ray1 = new Ray(Position, leaderDirection);
                        if (!Physics.Raycast(ray1, Mathf.Sqrt(leaderDirection.sqrMagnitude), 1 << LayerMask.NameToLayer("Not Walkable")))
                        {
                            Target = Target.Squad.Leader;
                            targetChanged = true;
                        }
                    }
                }

                if (!targetChanged)
                {
                    return;
                }
            }
        }

        // Player soldiers never pick new targets here; they only drop dead or out-of-range ones.
        if (Team == 0)
        {
            if (Target == null)
            {
                return;
            }

            if (Target != null && Target.IsDead)
            {
                Target = null;
                return;
            }
            

            Vector3 diff = Target.Position - Position;
            diff.y = 0.0f;
            if (diff.sqrMagnitude > TeamInformation.ShootRange * TeamInformation.ShootRange)
            {
                Target = null;
            }
        }
        else
        {
            // Leaders are held back; units of leaderless squads go straight into the candidate
            // list.
            List<Unit> Leader = new List<Unit>();
            // Update list of targets when there is no more leader alive in the enemy squads
            s_unitsToShoot.Clear();
            // The candidate list is a shared static buffer, cleared and refilled on each search.
            for (int i = 0; i < squadsInRange.Count; ++i)
            {
                if (squadsInRange[i].Leader != null)
                {
                    Leader.Add(squadsInRange[i].Leader);
                }
                else
                {
                    s_unitsToShoot.AddRange(squadsInRange[i].Units);
                }
            }

            Target = null;
            Vector3 diff;
            Vector3 bestDiff = Vector3.zero;
            float bestLengthSqr = float.MaxValue;
            int unitsCount = s_unitsToShoot.Count;
            bool found = false;
            
            // Each pass adds the squad of the nearest remaining leader and rescans the list. When
            // no leaders are left, found is set and a final scan runs, so the loop always ends.
            while (!found)
            {
                if (Leader.Count > 0)
                {
                    Unit targetedLeader = GetBestLeader(Leader);
                    if (targetedLeader != null)
                    {
                        Leader.Remove(targetedLeader);
                        s_unitsToShoot.AddRange(targetedLeader.Squad.Units);
                    }
                }
                else
                {
                    found = true;
                }

                unitsCount = s_unitsToShoot.Count;
                for (int i = 0; i < unitsCount; ++i)
                {
                    Unit unit = s_unitsToShoot[i];
	                // Dead leaders stay eligible; other units need Life above zero.
	                if (unit == null || (!unit.IsLeader && unit.Life <= 0))
                    {
                        continue;
                    }
                    
                    diff = unit.Position - Position;
                    diff.y = 0.0f;
                    var lengthSqr = diff.sqrMagnitude;
                    // In range means within ShootRange plus the target's CylinderSize, measured on
                    // the ground plane.
                    if (lengthSqr < (TeamInformation.ShootRange + unit.CylinderSize) * (TeamInformation.ShootRange + unit.CylinderSize))
                    {
                        // bestLengthSqr starts at MaxValue and the loop breaks on the first match,
                        // so the first in-range candidate in list order is taken.
                        if (lengthSqr < bestLengthSqr)
                        {
                            bestLengthSqr = lengthSqr;
                            bestDiff = diff;
                            Target = unit;
                            found = true;
                            break;
                        }
                    }
                }
            }

            // A target behind "Not Walkable" geometry is dropped, and the next check waits 0.3 s.
            if (Target != null)
            {
                Ray ray = new Ray(Position, bestDiff);
                if (Physics.Raycast(ray, Mathf.Sqrt(bestLengthSqr), 1 << LayerMask.NameToLayer("Not Walkable")))
                {
                    Target = null;
                    TimeNextTargetCheck = Time.time + 0.3f;
                }
            }
        }
    }

    /// <summary>
    /// Nearest non-null unit in the list by ground-plane distance, or null if none is found.
    /// </summary>
    private Unit GetBestLeader(List<Unit> Leader)
    {
        Vector3 bestDiff = Vector3.zero;
        float bestLengthSqr = float.MaxValue;
        Vector3 diff;
        Unit res = null;

        for (int i = 0; i < Leader.Count; ++i)
        {
            Unit leaderTmp = Leader[i];
            if (leaderTmp == null)
            {
                continue;
            }
            
            diff = leaderTmp.Position - Position;
            diff.y = 0.0f;
            var lengthSqr = diff.sqrMagnitude;
            if (lengthSqr < bestLengthSqr)
            {
                bestLengthSqr = lengthSqr;
                res = leaderTmp;
            }
        }

        return res;
    }

    /// <summary>
    /// Fires at the target's hit position when the line is clear, otherwise drops the target. The
    /// shot timer is re-rolled either way.
    /// </summary>
    public override void Shoot()
    {
        if (Target != null)
        {
            Vector3 shootDirection = Target.GetHitPosition() - Position;
            shootDirection.y = 0.0f;

            Ray ray = new Ray(Position, shootDirection);
            if (Physics.Raycast(ray, Mathf.Sqrt(shootDirection.sqrMagnitude), 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                Target = null;
                return;
            }

            // The muzzle flash plays only when the ShootFrequency power-up is owned and active,
            // and only for the first squad of team 0.
            if (GlobalsVariables.PowerUpsLevel[(int)PowerUpsManager.PowerUpsType.ShootFrequency] >= 1 &&
                PowerUpsManager.Instance.PowerUpActual != PowerUpsManager.PowerUpsType.None &&
                PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.ShootFrequency &&
                this.Squad == SoldiersManager.Instance.GetSquads(0)[0])
            {
                Animations.Add(new unitAddMuzzleAnimation("Muzzle", 0f, 0.04f, 0f, Color.white));
            }

            float length = shootDirection.magnitude;
            shootDirection.Normalize();
            LookAt(shootDirection);

            Vector3 shootPosition = Position;
            // Bullets start at a fixed height of 1.5 above the ground.
            shootPosition.y = 1.5f;

            float speed = UnityEngine.Random.Range(BulletSpeedMin, BulletSpeedMax);
            
            int macroTileIndex = -1;
            if (this.Squad.MacroItemInformations != null)
            {
                macroTileIndex = this.Squad.MacroItemInformations.MacroTileIndex;
            }

            string overrideTexture = IsBlackSquad() ? "shootBlack" : string.Empty;

            ShootManager.Instance.AddShoot(shootPosition, Team, Target, TeamInformation.ShootDamage, TeamInformation.ShootAreaDamage, length, shootDirection, speed, macroTileIndex, 1f, overrideTexture);

            // Zero forces the next FindTarget call to run at once.
            TimeNextTargetCheck = 0.0f;
        }

        // Uniform in [0, 2 * ShootRate], so on average one shot per ShootRate.
        ShootTimer = UnityEngine.Random.Range(0.0f, TeamInformation.ShootRate * 2.0f);
    }

    /// <summary>
    /// True when the team data is named "BlackSquad" or the team index matches the enemy index
    /// registered under that name.
    /// </summary>
    private bool IsBlackSquad() {
		return this.TeamInformation.Name == "BlackSquad" || Team == TeamInformations.Instance.GetEnemyIndex("BlackSquad");
	}

    #endregion

    internal override void Hide() {
		this.Sprite.hidden = true;
	}

    internal override void Show()
    {
        this.Sprite.hidden = false;
    }

    /// <summary>
    /// Restores the size captured in Initialize.
    /// </summary>
    public void ResetSpriteSize()
    {
        m_sprite.SetSizeXY(m_xDefaultSpriteSize, m_yDefaultSpriteSize);
    }
}
