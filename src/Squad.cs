/*
 * Groups a team's units into one squad and ticks them through Update and LateUpdate, which are
 * meant to run once per frame since their countdowns subtract Time.deltaTime. Update first gathers
 * enemy squads whose bounding boxes come within shoot range. It then rebuilds the squad's XZ
 * bounds while it runs touch kills, leader capture and revival, movement and shooting for each
 * unit. Last, it resizes the squad collider and builds the presence grid when the squad stops or
 * drops it when it moves. Center of mass and center of destination average the units' target
 * positions and destinations, and center of mass is recomputed whenever units are added or
 * removed.
 */
using UnityEngine;

using Logger = DebugLogger.Logger;


using System;
using System.Linq;
using System.Collections.Generic;

[Serializable]
public class Squad : IScriptOwner
{
    private readonly UnityEngine.GameObject m_playerUi;
    private readonly UnityEngine.GameObject m_squadCollider;
    /// <summary>
    /// Normalized XZ heading from center of mass to center of destination, kept from the previous
    /// frame when the two points coincide.
    /// </summary>
    public UnityEngine.Vector3 LastDirection = new UnityEngine.Vector3(1f, 0f, 1f);
    public BehaviorTree AITree;
    public bool DisableShoot;
    public string FormationName;
    public int InitialCount;
    public float MoveTimer;
    public Squad TargetSquad;
    public int Team;
    public TeamInformation TeamInformation;
    public const float ONE_FRAME_FREQUENCY = 0.016f;
    private bool m_focusable = true;
    private UnityEngine.Vector3 m_centerOfMass;
    private UnityEngine.Vector3 m_squadCenter;
    private bool m_invulnerable;
    private bool m_invulnerableTuto;
    /// <summary>
    /// Starts at float.MaxValue on every axis, so no reachable position equals it before a
    /// destination is assigned.
    /// </summary>
    private UnityEngine.Vector3 m_lastDestination = Vector3.one*float.MaxValue;
    private float m_lastAttackTime;
    /// <summary>
    /// Built when the squad comes to rest and dropped when it starts moving; while it is null,
    /// IsPositionFree reports every position as free.
    /// </summary>
    private PresenceGrid m_presences;
    private readonly System.Collections.Generic.List<Unit> m_units = new System.Collections.Generic.List<Unit>();
    
    public bool ForceDontUsePathfinding;
    
    private static UnityEngine.Object m_squadColliderPrefab;
    private static UnityEngine.Object m_prisonnerPrefab;
    
    public UnityEngine.Vector3 DeathPosition = Vector3.zero;
    public string DailyQuestWhenDead;
    public System.Action OnDeath;
    public bool IsStoppedToFire;
    private bool m_forceKillunit = false;
    public bool RepositionSquad;
    
    public Unit Leader;
    public bool ShowWarningUI;
    public bool PersistantWarningUI;
    public string ShowWarningUITexture;
    private UnityEngine.GameObject m_warningGo;
    private TweenScale m_warningTween;
    private bool m_squadKilled;
    public UnityEngine.Vector3 LeaderPosition;
    public LineNormal CurrentLine;

    /// <summary>
    /// Padding added to the measured XZ extent, so a squad gathered on a single point still gets a
    /// 0.8 by 0.8 collider footprint.
    /// </summary>
    private static UnityEngine.Vector3 s_squadColliderSizeCorrection = new Vector3(0.8f, 0f, 0.8f);

    private bool m_rotateAllSquad;
    private bool m_enabled;
    private bool m_paused;
    private bool m_resume;
    private bool m_warningUIShown;

    /// <summary>
    /// XZ bounding box of unit positions, rebuilt in every unpaused Update; the range check at the
    /// start of Update reads the previous frame's box before it is reset.
    /// </summary>
    public UnityEngine.Vector3 m_max = Vector3.zero;
    public UnityEngine.Vector3 m_min = Vector3.zero;

    public bool DontActiveDestroyHistory;
    public Unit SpecialUnit;
    public bool DisableSelection;

    public bool FollowerSquad;
    public bool KillSquad;

    private readonly Vector3 prisonnerOffset = new Vector3(0.00f, 0f, 0.00f);

    /// <summary>
    /// Set while the dead leader is held captive; cleared when the leader is processed again after
    /// m_waitForMove has dropped below zero.
    /// </summary>
    public bool m_removing;
    /// <summary>
    /// Unit movement is held while this is positive: float.MaxValue during capture, then 0.2
    /// seconds after RemoveBubble revives the leader.
    /// </summary>
    public float m_waitForMove = 0f;

    private bool m_powerUpConsumed;

    private UnityEngine.GameObject m_squadContainer;

	public bool ForceKillUnits {
		get{return m_forceKillunit;}
		set{m_forceKillunit = value;}
	}
	
	public bool PowerUpConsumed
    {
        get { return m_powerUpConsumed; }
        set { m_powerUpConsumed = value; }
    }

    public bool Invulnerable
    {
        get { return m_invulnerable; }
        // Only units already in the squad receive the flag; units added later keep their own
        // value.
        set
        {
            m_invulnerable = value;
            foreach (Unit unit in m_units)
                unit.Invulnerable = m_invulnerable;
        }
    }

    public bool InvulnerableTuto
    {
        get { return m_invulnerableTuto; }
        set
        {
            m_invulnerableTuto = value;
            foreach (Unit unit in m_units)
                unit.InvulnerableTuto = m_invulnerableTuto;
        }
    }

    public bool Enabled
    {
        get { return m_enabled; }
        set { m_enabled = value; }
    }

    public bool Paused
    {
        get { return m_paused; }
        set { m_paused = value; }
    }
    
    public bool Resume
    {
        get { return m_resume; }
        set { m_resume = value; }
    }

    public System.Collections.Generic.List<Unit> Units
    {
        get { return m_units; }
    }

    public int Count
    {
        get { return m_units.Count; }
    }

    public Unit this[int key]
    {
        get { return m_units[key]; }
        set { m_units[key] = value; }
    }

    public float Spacing
    {
        // Taken from the first unit, on the assumption that all units share it; an empty squad
        // gives 0.
        get { return m_units.Count > 0 ? m_units[0].Spacing : 0; }
    }

    public float Radius
    {
        get { return m_units.Count > 0 ? m_units[0].Radius : 0; }
    }

    public UnityEngine.Vector3 LastDestination
    {
        get { return m_lastDestination; }
        set { m_lastDestination = value; }
    }
    
    private readonly System.Collections.Generic.List<Squad> squadsInRange = new System.Collections.Generic.List<Squad>();

    public int CurrentlyMoving { get; set; }

    public UnityEngine.GameObject SquadCollider
    {
        get { return m_squadCollider; }
    }

    public Vector3 CenterOfMass
    {
        get { return m_centerOfMass; }
    }

    /// <summary>
    /// With 3 or more units, this averages the two units around the list middle and steps past a
    /// Mercenary. For 6 units, middle is 3 and previous is 2, so positions 2 and 3 are averaged; if
    /// unit 3 is a Mercenary, units 2 and 4 are used instead.
    /// </summary>
    public Vector3 MiddleOfSoldierSquad
    {
        get
        {
            int middle = m_units.Count / 2;
            int previous = middle - 1;

            // With one unit, or two units where the second is a Mercenary, the first unit's
            // position is used; otherwise the second unit's position is used.
            if (m_units.Count < 3)
            {
                if (m_units.Count < 2 || m_units[1] is Mercenary) // for the gatling
                    return m_units[0].Position;
                else
                    return m_units[1].Position;
            }

            if (m_units[middle] is Mercenary) // for the gatling
                middle++;
            else if (m_units[previous] is Mercenary) // for the gatling
                previous = middle + 1;

            return (m_units[middle].Position + m_units[previous].Position) * 0.5f;
        }
    }

    public Unit FirstUnit
    {
        get { return m_units.Count == 0 ? null : m_units[0]; }
    }

    public Vector3 Max
    {
        get { return m_max; }
    }

    public Vector3 Min
    {
        get { return m_min; }
    }

    public bool IsAttacking
    {
        // True for 0.3 seconds after the last Update in which a shooting unit had a target.
        get { return Time.time - m_lastAttackTime < 0.3f; }
    }

    public UnityEngine.GameObject SquadContainer
    {
        get { return this.m_squadContainer; }
    }

    public bool RotateAllSquad
    {
        get { return m_rotateAllSquad; }
        set { m_rotateAllSquad = value; }
    }
    
	private MacroItemInformationUnit m_macroItemInformations;
	public MacroItemInformationUnit MacroItemInformations
	{
		get
		{
			// Created on first read with MacroTileIndex -1, which Update treats as the squad not
			// being tied to a macro tile.
			if(m_macroItemInformations == null)
			{
				m_macroItemInformations = new MacroItemInformationUnit();
				m_macroItemInformations.MacroTileIndex = -1;
			}
                                                
			return this.m_macroItemInformations;
		}
		
        set { m_macroItemInformations = value; }
    }

    public Squad(int team)
        : this(team, 1, false)
    {
    }


    /// <summary>
    /// Loads both prefabs once into static fields shared by all squads. It spawns the squad
    /// collider unless noSquadCollider is set, gives team 0 a player UI under WarningsParent, and
    /// gives team 102 a named container object.
    /// </summary>
    public Squad(int team, int count, bool noSquadCollider = false)
    {
        if(Team == 0)
        {
            CurrentLine = new LineNormal();
        }
        
        Team = team;
        InitialCount = count;

        if (m_squadColliderPrefab == null)
            m_squadColliderPrefab = Resources.Load("Soldiers/SquadCollider");

        if (m_prisonnerPrefab == null)
            m_prisonnerPrefab = Resources.Load("Prisonner");

        if (!noSquadCollider)
        {
            // Spawned far outside the play area; Update moves and sizes it only while units are
            // moving.
            m_squadCollider = (UnityEngine.Object.Instantiate(m_squadColliderPrefab, new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), Quaternion.identity) as GameObject);
            m_squadCollider.GetComponent<SquadCollider>().Squad = this;
        }

        if (team == 0)
        {
            var parent = UnityEngine.GameObject.Find("WarningsParent");
            if (parent != null)
            {
                m_playerUi = GameObjectExtension.Instantiate("Feedbacks/PlayerSquadUI", Vector3.zero, Quaternion.identity);
                m_playerUi.GetComponent<PlayerSquadUI>().Squad = this;
                m_playerUi.SetParentNGUI(parent);
            }
            else
                Logger.LogError("pas de parent pour les squads");
        } else if(team == 102)
        {
            if(m_squadContainer == null)
            {
                m_squadContainer = new UnityEngine.GameObject();
                m_squadContainer.name = "SquadContainerTeam" + team;
            }
        }
        
        RotateAllSquad = false;
        m_powerUpConsumed = false;
    }

    /// <summary>
    /// Destroys the owned UI and collider before raising OnDeath, so listeners see those objects
    /// already gone.
    /// </summary>
    public void OnDestroy()
    {
        if (m_playerUi != null)
            GameObject.Destroy(m_playerUi);

        if (m_squadCollider != null)
            GameObject.Destroy(m_squadCollider);

        if (OnDeath != null)
            OnDeath();
    }

    internal void LateUpdate()
    {
        foreach (Unit s in m_units)
            s.LateUpdate();
    }

    internal void Update()
    {
        // A non-persistent warning is checked only until it has been shown once, while a
        // persistent one is re-checked on every call.
        if (ShowWarningUI)
        {
            if (!m_warningUIShown || PersistantWarningUI)
            {
                CheckShowWarning(PersistantWarningUI);
            }
        }

        // The behavior tree runs before the pause check, so AI keeps ticking while the squad is
        // paused.
        if (AITree != null)
            AITree.Update();

        // A target squad with no units left is dropped so that AI and shooting stop referring to
        // it.
        if (TargetSquad != null && TargetSquad.Count == 0)
        {
            TargetSquad = null;
        }

        if (this.Paused)
            return;

        // The heading is flattened to the ground plane; a zero vector cannot be normalized, so
        // LastDirection then stays as it was.
        var direction = ComputeCenterOfDestination() - CenterOfMass;
        direction.y = 0;
        if (direction != Vector3.zero)
            LastDirection = direction.normalized;

        MoveTimer += Time.deltaTime;
        this.m_waitForMove -= Time.deltaTime;
        int currentlyMoving = 0;

        squadsInRange.Clear();

        var range = this.TeamInformation.ShootRange;

        for (int s = 0; s < SoldiersManager.Instance.SquadCount; s++)
        {
            Squad otherSquad = SoldiersManager.Instance.GetSquad(s);

            if (!TeamInformations.Instance.IsEnemyTeam(otherSquad.Team, Team))
                continue;

            // Broad phase: the last frame's box is grown by shoot range and tested against the
            // other squad's box. For example, with m_min.x 10, range 5 and other Max.x 4, 10 - 5 >
            // 4, so that squad is skipped.
            if (m_min.x - range > otherSquad.Max.x || m_min.z - range > otherSquad.Max.z || m_max.x + range < otherSquad.Min.x || m_max.z + range < otherSquad.Min.z)
                continue;

            squadsInRange.Add(otherSquad);
        }

        // Bounds start inverted so the first unit's position sets both corners.
        this.m_min = new Vector3(float.MaxValue, 0, float.MaxValue);
        this.m_max = new Vector3(float.MinValue, 0, float.MinValue);

        for (var i = (Count - 1); i >= 0; i--)
        {
            var s = m_units[i]; // we take the last one to avoid problems when removing dying unit
            if (s == null)
                continue;
			
            if (s.Position.x < m_min.x)
                m_min.x = s.Position.x;
            if (s.Position.z < m_min.z)
                m_min.z = s.Position.z;

            if (s.Position.x > m_max.x)
                m_max.x = s.Position.x;
            if (s.Position.z > m_max.z)
                m_max.z = s.Position.z;

            // Only the player team checks touch kills, and each unit checks on one frame in four:
            // a unit with Index 5 checks when frameCount % 4 is 1.
            if (Team == 0 && !s.IsDead && Time.frameCount % 4 == s.Index % 4) // optimization
            {
                var minDist = float.MaxValue;

                for (int sq = 0; sq < squadsInRange.Count; sq++)
                {
                    Squad otherSquad = squadsInRange[sq];
                    int count2 = otherSquad.Units.Count;
                    for (int u = 0; u < count2; u++)
                    {
                        Unit otherUnit = otherSquad.Units[u];
                        
                        // Dead units are skipped unless they are a leader, so a captured leader
                        // still blocks contact.
                        if (otherUnit.IsDead && !otherUnit.IsLeader)
                            continue;
                        
                        if(s.IsDead)
                            continue;
						
						if(!otherUnit.KillOnTouch)
							continue;

						if(otherUnit.Inactive)
							continue;

						var dist = (s.Position - otherUnit.Position).sqrMagnitude;
                        // Each check retargets s to the nearest focusable touch-kill unit seen so
                        // far; Mercenary units keep their own target here.
                        if (dist < minDist && otherUnit.Focusable && !(s is Mercenary))
                        {
                            minDist = dist;
                            s.Target = otherUnit;
                        }

                        // Contact means being closer than the other unit's radius, compared as
                        // squared distances to avoid a square root.
                        if (dist < otherUnit.Radius*otherUnit.Radius)
                        {
                            if (otherUnit.IsDead && otherUnit.IsLeader)
                                continue;
							
							MacroItemInformationUnit macroItemInformations = otherUnit.Squad.MacroItemInformations;
							// Index -1 marks a squad that is not tied to a macro tile, so no item
							// history is recorded for it.
							if(macroItemInformations.MacroTileIndex == -1)
								macroItemInformations = null;
							
							
							if(macroItemInformations != null)
							{
								GameHistoriesManager.Instance.AddLoseSoldierFromItemAction( 1, macroItemInformations.MacroTileIndex );
								// The flag stays raised until one of the Kill calls below has run,
								// then it is lowered again.
								GameHistoriesManager.Instance.DisableLoseSoldier = true;
							}
							
							// Under the Invincibility power-up the touching enemy dies instead of
							// the player unit, except for bosses and macro-tile squads.
							if(macroItemInformations == null && !(otherUnit is BossGeneric) && PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility)
							{
								otherUnit.Kill(true);
								otherUnit.HardDeath = true;
								GameHistoriesManager.Instance.DisableLoseSoldier = false;
								break;
							}

							s.Kill(true);
                            s.HardDeath = true;
							GameHistoriesManager.Instance.DisableLoseSoldier = false;

                            break;
                        }
                    }

                    if (s.IsDead)
                        break;
                }
            }
            
            // Leader capture is skipped when the whole squad is being killed.
            if(!KillSquad)
            {
                if (s.IsLeader && s.IsDead)
                {
                    // Once the captive timer runs out, the leader is revived through RemoveBubble.
                    s.PrisonnerTimer -= Time.deltaTime;
                    if (s.PrisonnerTimer < 0f)
                    {
                        this.RemoveBubble (s);
                    }
                }
                
                if (s.IsLeader)
                    this.LeaderPosition = s.Position;

                if (s.IsLeader && s.IsDead)
                {
                    if (s.Prisonner == null)
                    {
                        // We need to do all this BS because Viewport and NGUI do not match.
                        // We want to place the prisonner to follow it so we need that.
                        AudioController.Play("Gui_BubbleCaptureLeader_Intro");
                        Vector3 viewport_position = Camera.main.WorldToViewportPoint(LeaderPosition + prisonnerOffset);
                        viewport_position.z = 0;
                        Vector3 geUnderstandPosition = UI.Instance.CameraUI.ViewportToWorldPoint(viewport_position);
                        UnityEngine.GameObject prnts = UnityEngine.GameObject.Find("PrisonnersParent");
                        s.Prisonner = GameObjectExtension.Instantiate("Feedbacks/Prisonner", geUnderstandPosition, Quaternion.identity);
                        s.Prisonner.SetParentNGUI(prnts);
                    }
                    s.Hide();
                    // The dead leader is hidden along with its flag renderer while the prisoner
                    // feedback stands in for it.
                    s.Flag.renderer.enabled = false;
                }
            
            
                if (s.IsLeader && s.IsDead && s.Prisonner != null)
                    s.Prisonner.GetComponent<PrisonnerSoldier>().Squad = this;

                if (s.IsLeader && s.IsDead)
                {
                    // The one-second timer is set only on the first frame of capture; later frames
                    // keep counting it down.
                    if(!m_removing)
                        s.PrisonnerTimer = 1.0f;
                    m_removing = true;
                    m_waitForMove = float.MaxValue;
                    // Units after the leader in this reverse pass, which have lower indices, are
                    // not updated, moved or shot with this frame.
                    break;
                }
            }


            // Capture ends only after the post-revival delay has gone below zero and the leader is
            // processed again.
            if (s.IsLeader && m_waitForMove < 0f && m_removing)
                m_removing = false;

            // Movement is held while m_waitForMove is positive; a true result counts the unit as
            // moving, except for a gatling that is defending.
            if (s.UpdateInternal(m_waitForMove > 0f))
            {
				var merc = s as MercenaryGatling;
				if (merc == null || !merc.IsDefending())
                    currentlyMoving++;
            }

            // Dead or unfocusable units do not shoot; the reload timer counts down first, and a
            // new target is searched only once its check time has come.
            if (!DisableShoot && s.Life >= 0 && s.Focusable)
            {
                if (s.ShootTimer > 0)
                    s.ShootTimer -= Time.deltaTime;
                else
                {
                    if (s.TimeNextTargetCheck <= Time.time)
                        s.FindTarget(squadsInRange);
                    // Having a target at fire time is what IsAttacking measures.
                    if (s.Target != null)
                        m_lastAttackTime = Time.time;
                    s.Shoot();
                }
            }
        }
        if (m_units.Count == 0)
            return;

        // CurrentlyMoving still holds last frame's count here, so the grid is built on the frame
        // the squad stops and cleared on the frame it starts moving.
        if (CurrentlyMoving > 0)
        {
            if (currentlyMoving == 0)
                BuildPresenceGrid();
            if (Team == 0)
                AudioController.Play("Fol_Ply_Run_GroupSmall_Lp");
        }
        else
        {
            if (currentlyMoving > 0)
                ClearPresenceGrid();
            if (Team == 0)
                AudioController.Stop("Fol_Ply_Run_GroupSmall_Lp");
        }
        CurrentlyMoving = currentlyMoving;

        ComputeCenterOfMass();

        if (CurrentlyMoving > 0 && m_squadCollider != null)
        {
            // The collider sits at the middle of the XZ bounds: with x from 0 to 4, it is centered
            // at 2 and its size x is 4 + 0.8 = 4.8, with height 2.
            this.m_squadCenter = new Vector3((m_max.x + m_min.x) * 0.5f, 0f, (m_max.z + m_min.z) * 0.5f);
            m_squadCollider.transform.position = this.m_squadCenter;
            m_squadCollider.GetComponent<BoxCollider>().size = s_squadColliderSizeCorrection + new Vector3(m_max.x - m_min.x, 2, m_max.z - m_min.z);
        }
        
        // Runs once per squad, and not while tutorial invulnerability is on.
        if(KillSquad && !m_squadKilled && !InvulnerableTuto)
        {
            m_squadKilled = true;
            
            UnitDistanceComparer comp = new UnitDistanceComparer ();
            comp.StartPosition = LeaderPosition;
            
            // Units are sorted around the leader's position, so the kills ripple outward in that
            // order.
            m_units.Sort (comp);
            
            float delay = 0;
            foreach(Unit s  in m_units)
            {
                s.Kill (true, delay);
                // Each kill is delayed 0.05 seconds after the previous one: for 10 units the last
                // dies at 0.45 seconds.
                delay+=0.05f;
            }
	
			if(Team != 0)
			{
				ClassicGameplay.Instance.SquadKilledToCombo(LeaderPosition);
			}
        }
    }
    
    /// <summary>
    /// Only a leader is revived: it is shown, its prisoner feedback is stopped and released, and it
    /// gets Life 1. A 0.2 second hold follows before Update clears the capture.
    /// </summary>
    public void RemoveBubble( Unit unit)
    {
        if (unit.IsLeader)
        {
            unit.Show();
            if(unit.Prisonner != null)
                unit.Prisonner.GetComponent<PrisonnerSoldier>().Stop();
            unit.Prisonner = null;
            unit.Life = 1;
            unit.IsDead = false;
            m_waitForMove = .2f;
        }
    }

    /// <summary>
    /// Shows the warning when any team 0 squad's center is within 100 units on the ground plane.
    /// The warning object is created once; on later calls, when it is visible again, its scale
    /// tween is restarted once that tween has stopped.
    /// </summary>
    private void CheckShowWarning(bool keepWarning = false)
    {
        bool visible = false;

        foreach (Squad otherSq in SoldiersManager.Instance.GetSquads(0))
        {
            var dist = GenericTool.GetDistanceWithoutYSq(otherSq.CenterOfMass, CenterOfMass);
            // Squared distance compared with 100 * 100 = 10000, so no square root is taken.
            if (dist < 100 * 100) 
            {
                visible = true;
                break;
            }
        }

        if (visible && m_warningGo == null)
        {
            var parent = UnityEngine.GameObject.Find("WarningsParent");
            m_warningGo = GameObjectExtension.Instantiate("Feedbacks/WarningUI", Vector3.zero, Quaternion.identity);
            m_warningTween = m_warningGo.GetComponent<TweenScale>();
            Warning warning = m_warningGo.GetComponent<Warning>();
            warning.Squad = this;
            warning.FrontSprite.spriteName = ShowWarningUITexture;
            // A warning with a texture is drawn at depth 5, and unless it is persistent it removes
            // itself after 4 seconds.
            if (!string.IsNullOrEmpty(ShowWarningUITexture))
            {
                warning.FrontSprite.depth = 5;
                if(!keepWarning)
                    m_warningGo.GetComponent<RemoveTimer>().Timer = 4f;
            }
            warning.gameObject.SetParentNGUI(parent);
            warning.Initialize();
            m_warningUIShown = true;

        }
        else if (visible && m_warningTween.enabled == false)
        {
            m_warningTween.Reset();
            m_warningTween.enabled = true;
        }

    }

    public void Select()
    {
        foreach (Unit s in m_units)
            s.Select();
    }

    public void UnSelect()
    {
        foreach (Unit s in m_units)
            s.UnSelect();
    }

    /// <summary>
    /// Stops at the first unit that reports moving; an empty squad returns false.
    /// </summary>
    public bool IsMoving()
    {
        bool result = false;
        foreach (Unit s in Units)
        {
            if (s.IsMoving())
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public void Add(Unit unit)
    {
        // The back-reference is set before the center of mass is recomputed from the new unit
        // list.
        unit.Squad = this;
        m_units.Add(unit);
        ComputeCenterOfMass();
    }

    public void AddRange(System.Collections.Generic.IEnumerable<Unit> units)
    {
        foreach (var u in units)
            u.Squad = this;
        m_units.AddRange(units);
        ComputeCenterOfMass();
    }

    public void Remove(Unit unit)
    {
        m_units.Remove(unit);
        ComputeCenterOfMass();
    }

    public void RemoveAt(int index)
    {
        m_units.RemoveAt(index);
        ComputeCenterOfMass();
    }

    /// <summary>
    /// Neither recomputes the center of mass nor resets each unit's Squad reference.
    /// </summary>
    public void Clear()
    {
        m_units.Clear();
    }

    public void Stop()
    {
        foreach (Unit s in m_units)
            s.Stop();
    }

	/// <summary>
	/// Averages TargetPosition, not current Position, and skips null units and IgnoreCenterOfMass
	/// units unless the squad has one unit. With 3 units and one ignored, the two remaining targets
	/// are summed and divided by 2. An empty squad keeps its previous center.
	/// </summary>
	public void ComputeCenterOfMass()
    {
        if (Count == 0)
            return;

        int ignoredCount = 0;
        Vector3 res = Vector3.zero;
        for (int i = 0; i < m_units.Count; i++)
        {
            Unit unit = m_units[i];
            if (unit == null || (m_units[i].IgnoreCenterOfMass && m_units.Count > 1))
            {
                Logger.LogWarning("s can't be null");
                ignoredCount++;
                continue;
            }
            res += unit.TargetPosition;
        }

        res /= Count - ignoredCount;

        this.m_centerOfMass = res;
    }

    /// <summary>
    /// Same averaging over Destination; an empty squad gives zero, and a zero average falls back to
    /// CenterOfMass.
    /// </summary>
    public Vector3 ComputeCenterOfDestination()
    {
        if (Count <= 0)
            return Vector3.zero;

        int ignoredCount = 0;
        Vector3 res = Vector3.zero;
        for (int i = 0; i < m_units.Count; i++)
        {

            if (m_units[i] == null || (m_units[i].IgnoreCenterOfMass && m_units.Count > 1))
            {
                ignoredCount++;
                continue;
            }
            res += m_units[i].Destination;
        }

        res /= Count - ignoredCount;

        if (res == Vector3.zero)
            return CenterOfMass;

        return res;
    }

    /// <summary>
    /// A script that is not found leaves the squad unchanged; the asset's nodes and root sequences
    /// are added as Copy() results rather than as the asset's own objects.
    /// </summary>
    public void AddAI(string xmlFileName, float frequency = 0.2f)
    {
        ScriptAsset sequence = ScriptAssetsManager.GetScript(xmlFileName);
        if (sequence == null)
            return;
        foreach (BehaviorNode n in sequence.Actions)
            AddBehaviorNode(n.Copy(), frequency);

        foreach (RootSequence root in sequence.RootSequences)
            this.AddRootSequence(root.Copy() as RootSequence);
    }

    public void AddBehaviorNode(BehaviorNode node, float frequency = 0.2f)
    {
        // The tree is created on first use with that call's frequency; frequencies passed on later
        // calls are not applied.
        if (AITree == null)
            AITree = new BehaviorTree(this, frequency);
        AITree.AddChild(node);
    }

    public void AddRootSequence(RootSequence root)
    {
        if (this.AITree == null)
            AITree = new BehaviorTree(this, 0.2f);
        AITree.AddRootSequence(root);
    }

    public float GetAverageDistanceSquared(Vector3 pos)
    {
        // An empty squad reports float.MaxValue, so it ranks as the farthest squad.
        if (Count <= 0)
            return float.MaxValue;
        float d = 0;
        foreach (Unit s in m_units)
            d += (s.Position - pos).sqrMagnitude / Count;
        return d;
    }

    public float ClosestDistanceAroundSq(Vector3 pos)
    {
        // An empty squad returns float.MaxValue.
        float min = float.MaxValue;
        foreach (Unit s in m_units)
        {
            float d = (s.Position - pos).sqrMagnitude;
            if (d < min)
                min = d;
        }

        return min;
    }

    public Unit ClosestUnitAroundSq(Vector3 pos)
    {
        float min = float.MaxValue;
        // Null when the squad is empty.
        Unit result = null;
        foreach (Unit s in m_units)
        {
            float d = (s.Position - pos).sqrMagnitude;
            if (d < min)
            {
                min = d;
                result = s;
            }
        }
        return result;

    }
    
    public void SortUnits()
    {
        UnitDistanceComparer comparer = new UnitDistanceComparer ();
        // Anchored on the first unit's current position, which the unit list must have.
        comparer.StartPosition = FirstUnit.Position;
        
        m_units.Sort (comparer);
    }

    public void BuildPresenceGrid()
    {
        m_presences = new PresenceGrid(this);
    }

    public void ClearPresenceGrid()
    {
        m_presences = null;
    }

    internal bool IsPositionFree(Vector3 pos)
    {
        if (m_presences != null)
            return m_presences.IsFree(pos);
        else
            return true;
    }
}
