/*
 * Keeps every squad in one list, builds squads from formation offsets, and drives their per-frame
 * update, selection, splitting, merging and movement. Awake sets the static Instance, the two
 * movement strategies, the squad list and the marker and flag prefabs, so squad creation only
 * works after it has run. Each Update removes squads whose unit count reaches zero, recording
 * history, card drops and daily quests for those tied to a map item, and updates the rest. Move
 * requests clear a squad's presence grid and go to the primary movement; when it fails they go to
 * the fallback. SplitCandidate orders units by which side of a line they lie on during a split.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Pairs a unit index within a squad with its signed projection on a split line's normal, so the
/// units can be sorted by side and distance.
/// </summary>
public class SplitCandidate : IComparable<SplitCandidate>
{
    public SplitCandidate(int id, float matchingFactor)
    {
        m_id = id;
        m_matchingFactor = matchingFactor;
    }

    public int m_id;

    public float m_matchingFactor;

    /// <summary>
    /// Returns 1 only when this factor is strictly greater and -1 otherwise, equal factors
    /// included, so List.Sort puts candidates in ascending order of factor.
    /// </summary>
    public int CompareTo(SplitCandidate other)
    {
        if (m_matchingFactor > other.m_matchingFactor)
        {
            return 1;
        }

        return -1;
    }
};

public class SoldiersManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and reset to null in OnDestroy.
    /// </summary>
    public static SoldiersManager Instance;

    public bool IsDebug;

    public string TextureBottomLeftName;
    public string TextureBottomName;
    public string TextureBottomRightName;
    public string TextureLeftName;
    public string TextureRightName;
    public string TextureTopLeftName;
    public string TextureTopName;
    public string TextureTopRightName;

    public int SquadCount { get { return m_squads.Count; } }

    public SoldierMovement Movement
    {
        get { return m_movement; }
    }

    /// <summary>
    /// Setting the same squad does nothing; otherwise the previous squad is unselected before the
    /// new one is selected, and null clears the selection without selecting anything.
    /// </summary>
    public Squad CurrentSquad
    {
        get { return m_currentSquad; }
        private set
        {
            if (m_currentSquad == value)
            {
                return;
            }

            if (m_currentSquad != null)
            {
                m_currentSquad.UnSelect();
            }

            m_currentSquad = value;

            if (m_currentSquad != null)
            {
                m_currentSquad.Select();
            }
        }
    }

    /// <summary>
    /// Gives the literal text "null" when no movement exists, otherwise the runtime type name of
    /// the primary movement.
    /// </summary>
    public string MovementType
    {
        get
        {
            if (m_movement == null)
            {
                return "null";
            }

            return m_movement.GetType().ToString();
        }
    }

    GameObject m_cameraTarget;

    /// <summary>
    /// Filled in Awake from the navmesh area of the "Default" layer and shared by every user of the
    /// class.
    /// </summary>
    public static int NavmeshPassableMask;

    public SpriteBatchInfos SpriteBatchInfos { get { return m_spriteBatchInfos; } }

    GameObject m_prefabFlag;

    SoldierMovement m_movement;
    /// <summary>
    /// Used when the primary movement's MoveGroup returns false, and always used to regroup after a
    /// merge.
    /// </summary>
    SoldierMovement m_fallbackMovement;
    Squad m_currentSquad;

    /// <summary>
    /// Update and CleanSquad(int) remove entries by index while walking this list backwards, and
    /// FinaliseSplitSquad inserts at the front.
    /// </summary>
    List<Squad> m_squads;

    SpriteBatchInfos m_spriteBatchInfos;

    FeedbacksManager m_feedbacksManager;

    DropConfig m_dropConfig;

    public Squad GetSquad(int i) { return m_squads[i]; }

    /// <summary>
    /// Returns the first squad in list order that is on the given team and is not the given squad,
    /// or null when there is none.
    /// </summary>
    public Squad GetOtherSquad(Squad squad, int team)
    {
        for (int i = 0; i < m_squads.Count; i++)
        {
            if (m_squads[i].Team == team && squad != m_squads[i])
            {
                return m_squads[i];
            }
        }

        return null;
    }

    /// <summary>
    /// The index counts only squads of the given team: with team 1 squads at list positions 0, 2
    /// and 5, index 1 returns the squad at position 2. An index past the team's count gives null.
    /// </summary>
    public Squad GetSquad(int index, int team)
    {
        for (int i = 0; i < m_squads.Count; i++)
        {
            if (m_squads[i].Team == team)
            {
                if (index == 0)
                {
                    return m_squads[i];
                }
                else
                {
                    --index;
                }
            }
        }

        return null;
    }

    public DropConfig DropConfig { get { return m_dropConfig; } }

    void OnDestroy()
    {
        Instance = null;

        m_feedbacksManager.Destroy();
        m_spriteBatchInfos = null;
        m_crossRedPrefab = null;
        m_crossPrefab = null;
    }

    void Awake()
    {
        // Instance is set before anything else, so objects built later in Awake can already reach
        // the manager.
        Instance = this;

        NavmeshPassableMask = GenericTool.GetNavmeshMaskFromLayer("Default");

        m_movement = new SoldierMovementEven(this);
        m_fallbackMovement = new SoldierMovementSquare(this);

        m_squads = new List<Squad>();

        LoadPrefabs();

        // The two marker prefabs are loaded here and read by the squad creation methods, so those
        // methods need Awake to have run.
        m_crossPrefab = Resources.Load("Cross") as GameObject;
        m_crossRedPrefab = Resources.Load("CrossRed") as GameObject;

        // Soldier sprites share one batch drawn on the "Squad" layer.
        m_spriteBatchInfos = SpriteManager.Instance.CreateSpriteBatch("Soldiers", LayerMask.NameToLayer("Squad"));

        m_feedbacksManager = new FeedbacksManager();
        m_feedbacksManager.Initialize();

        FormationsManager.Initialize();

        ScriptAssetsManager.Precache();
    }

    void Start()
    {

    }

    GameObject m_crossPrefab;
    GameObject m_crossRedPrefab;

    /// <summary>
    /// Removes each unit's bubble through its squad, then stops every exSpriteAnimation under this
    /// object.
    /// </summary>
    public void RemoveAllBubble()
    {
        for (int i = m_squads.Count - 1; i >= 0; --i)
        {
            if (m_squads[i].Count != 0)
            {
                foreach (Unit u in m_squads[i].Units)
                {
                    m_squads[i].RemoveBubble(u);
                }
            }
        }

        foreach (exSpriteAnimation anim in GetComponentsInChildren<exSpriteAnimation>())
        {
            anim.Stop();
        }
    }

    void Update()
    {
        // Nothing updates and no empty squad is removed while paused or after game over.
        if (ClassicGameplay.Instance.GameplayPaused
            || ClassicGameplay.Instance.State == ClassicGameplay.GameState.GameOver)
        {
            return;
        }

        // The loop runs backwards because CleanSquad(i) removes entry i; walking forwards would
        // skip the squad that moves into that slot.
        for (int i = m_squads.Count - 1; i >= 0; --i)
        {
            var currentSquad = m_squads[i];
            if (currentSquad.Count == 0)
            {
                // History, kill count, drops and quests apply only when the squad has item
                // information, history is not suppressed, and its tile index is not -1.
                if (currentSquad.MacroItemInformations != null
                    && !currentSquad.DontActiveDestroyHistory
                    && currentSquad.MacroItemInformations.MacroTileIndex != -1)
                {
                    GameHistoriesManager.Instance.AddDestroyItem(1, currentSquad.MacroItemInformations.MacroTileIndex);
                    ++ClassicGameplay.Instance.DefenseUnitDestroyed;

                    ItemInfos item = CommonLoader.ItemInfos[currentSquad.MacroItemInformations.MacroTileIndex];

                    // The DropConfig component is found by object name the first time it is needed
                    // and cached afterwards.
                    if (m_dropConfig == null)
                    {
                        m_dropConfig = GameObject.Find("DropConfig").GetComponent<DropConfig>();
                    }

                    // Card unlocks and the squad's death quest are skipped when IsVSMe is true,
                    // but the item's own daily quests below are pushed either way.
                    if (GameTools.IsVSMe() == false)
                    {
                        m_dropConfig.TryUnlockCard(currentSquad.DeathPosition, currentSquad.MacroItemInformations.MacroTileIndex);

                        if (!string.IsNullOrEmpty(currentSquad.DailyQuestWhenDead))
                        {
                            DailyQuestSingleton.Instance.PushDailyQuest(currentSquad.DailyQuestWhenDead, 1);
                        }
                    }

                    UpdateDailyQuest(item);
                }

                // Every empty squad is removed here, whether or not it was recorded above.
                CleanSquad(i);
            }
            else
            {
                m_squads[i].Update();
            }
        }

        m_feedbacksManager.Update();
    }

    /// <summary>
    /// Pushes one count for each comma-separated quest ID after removing CR and LF characters, so
    /// "a,b\r\n" pushes "a" and "b". An empty ID string pushes nothing.
    /// </summary>
    private void UpdateDailyQuest(ItemInfos item)
    {
        // daily quests
        if (string.IsNullOrEmpty(item.DailyQuestID))
        {
            return;
        }

        string[] quests = item.DailyQuestID.Split(',');
        for (int i = 0; i < quests.Length; i++)
        {
            string quest = quests[i].Replace("\r", string.Empty);
            quest = quest.Replace("\n", string.Empty);
            DailyQuestSingleton.Instance.PushDailyQuest(quest, 1);
        }
    }

    void LateUpdate()
    {
        // Unlike Update, this runs during game over and stops only on pause.
        if (ClassicGameplay.Instance.GameplayPaused)
        {
            return;
        }

        for (int i = m_squads.Count - 1; i >= 0; --i)
        {
            m_squads[i].LateUpdate();
        }
    }

    public void AddSquad(Squad squad)
    {
        m_squads.Add(squad);
    }

    /// <summary>
    /// Picks count positions behind otherSquad, opposite its last direction, and creates a squad
    /// there using the alternative index of otherSquad's team information. Units of otherSquad are
    /// tried in round-robin order; a candidate is that unit's position pushed out by the current
    /// ring radius, and it must be at least 1.5 units (0.75 × 2) from every otherSquad unit and
    /// every position already chosen. The radius grows after each full pass over the units, and
    /// again when a soldier gets no position.
    /// </summary>
    public Squad CreateSquadOfAroundAnotherSquad(int count, UnityEngine.Object prefab, int team, Squad otherSquad)
    {
        int maxIterations = 0;
        int currentRingRadius = 1;

        // Sorting uses this raw reversed direction, before the zero fallback below is applied.
        Vector3 direction = -otherSquad.LastDirection;

        List<Unit> otherSquadUnits = new List<Unit>(otherSquad.Units);

        UnitXZComparer comparer = new UnitXZComparer();
        comparer.Direction = direction;
        otherSquadUnits.Sort(comparer);

        List<Vector3> usedPositions = new List<Vector3>();

        if (direction == Vector3.zero)
        {
            // A squad with no last direction uses the diagonal (1,0,1), which normalizes to about
            // (0.707, 0, 0.707).
            direction = new Vector3(1.0f, 0.0f, 1.0f);
        }

        direction.Normalize();

        for (int i = 0; i < count; ++i)
        {
            bool found = false;

            for (int j = 0; j < otherSquadUnits.Count; ++j)
            {
                // The unit is picked by the round-robin counter, which persists across soldiers,
                // not by j; j only limits each soldier to one attempt per unit.
                Vector3 otherSquadUnitPosition = otherSquadUnits[maxIterations].Position;

                Vector3 candidate;
                // With a unit at (10,0,10), direction (0,0,1) and radius 2, the candidate is
                // (10,0,12).
                candidate = otherSquadUnitPosition + (direction * currentRingRadius * 1);

                if (IsPositionAvailable(candidate, usedPositions, otherSquad, 2, false))
                {
                    usedPositions.Add(candidate);
                    found = true;
                }

                ++maxIterations;

                if (maxIterations == otherSquadUnits.Count)
                {
                    maxIterations = 0;
                    ++currentRingRadius;
                }

                if (found)
                {
                    break;
                }
            }

            // Decrementing i retries the same soldier on the next, larger ring.
            if (!found)
            {
                ++currentRingRadius;
                --i;
            }
        }

        List<Vector3> newPositions = new List<Vector3>();
        // Positions become offsets from otherSquad's center of mass, because CreateASquadOf adds
        // them back to that center.
        foreach (Vector3 position in usedPositions)
        {
            newPositions.Add(position - otherSquad.CenterOfMass);
        }

        return CreateASquadOf(prefab, team, otherSquad.CenterOfMass, newPositions, otherSquad.TeamInformation.AlternativeIndex);
    }

    /// <summary>
    /// Each formation offset gives one unit at position plus offset; a null formation gives one
    /// unit at position. With a prefab, units come from the pool when the prefab has a PoolObject,
    /// are instantiated otherwise, or, with isPrefab false, the object itself is used. Without a
    /// prefab, plain Soldier objects are made, and for a non-zero team the first one becomes leader
    /// with a hidden flag. The squad is added to the list and its presence grid built unless
    /// latePresenceBuild is set.
    /// </summary>
    public Squad CreateASquadOf(UnityEngine.Object prefab, int team, Vector3 position, List<Vector3> formation = null, int alternativeIndex = 0, bool addLeader = true, string nameLeader = "",
        bool latePresenceBuild = false, bool noSquadCollider = false, bool displayCross = true, bool isPrefab = true)
    {
        if (formation == null)
        {
            formation = new List<Vector3>();
            formation.Add(Vector3.zero);
        }

        TeamInformation information = TeamInformations.Instance.GetInformation(team, alternativeIndex);
        Squad newSquad = new Squad(team, formation.Count, noSquadCollider);
        newSquad.TeamInformation = information;
        List<Vector3> usedPositions = new List<Vector3>();
        // Visibility is checked once at the squad origin, not per unit.
        bool haveToDisplay = IsOnScreen(position);

        for (int i = 0; i < formation.Count; ++i)
        {
            Vector3 candidate = position + formation[i];
            // Team 0 always gets a marker; other teams get the red one only when on screen and
            // displayCross is true.
            if (team == 0)
            {
                usedPositions.Add(candidate);

                // Markers sit 0.1 above the point and are turned 90 degrees about X so they lie
                // flat.
                GameObject cross = PoolManager.Spawn(m_crossPrefab, candidate + new Vector3(0f, 0.1f, 0f), Quaternion.Euler(new Vector3(90f, 0f, 0f)));
                cross.GetComponent<exSpriteAnimation>().PlayDefault();
            }
            else if (haveToDisplay && displayCross)
            {
                GameObject cross = PoolManager.Spawn(m_crossRedPrefab, candidate + new Vector3(0f, 0.1f, 0f), Quaternion.Euler(new Vector3(90f, 0f, 0f)));
                cross.GetComponent<exSpriteAnimation>().PlayDefault();
                cross.GetComponent<exSpriteAnimation>().playAutomatically = true;
            }
            if (prefab != null)
            {
                GameObject unitObject;
                if (isPrefab)
                {
                    if ((prefab as GameObject).GetComponent<PoolObject>() != null)
                    {
                        unitObject = PoolManager.Spawn((GameObject)prefab);
                    }
                    else
                    {
                        // Instantiated at the squad origin; the unit's own position is set from
                        // the candidate by InitializePosition below.
                        unitObject = (GameObject)GameObject.Instantiate(prefab, position, Quaternion.identity);
                    }
                }
                else
                {
                    unitObject = prefab as GameObject;
                }

                // Names use the squad count before this squad is added, so unit 4 of a squad
                // created when two already exist is "S2-4".
                unitObject.name = string.Format("S{0}-{1}", m_squads.Count, i);
                UnitMonoBehaviour unitMono = unitObject.GetComponent<UnitMonoBehaviour>();

                // Initialize runs here only for an object whose Unit is not yet set.
                if (unitMono.Unit == null)
                {
                    unitMono.Initialize();
                }

                unitMono.Unit.OriginalOffset = formation[i];
                unitMono.Unit.InitializePosition(candidate);
                unitMono.Unit.Squad = newSquad;
                unitMono.Unit.SetTeamInformation(information);
                unitMono.Unit.Initialize();
                newSquad.Add(unitMono.Unit);

                if (unitMono.Unit.IsSpecialUnit)
                {
                    newSquad.SpecialUnit = unitMono.Unit;
                }

                // Units of team 102 are parented under the squad's container object.
                if (newSquad.Team == 102)
                {
                    unitMono.transform.parent = newSquad.SquadContainer.transform;
                }
            }
            else
            {
                Soldier soldier = new Soldier();

                soldier.OriginalOffset = formation[i];
                soldier.InitializePosition(candidate);

                if (i == 0 && team != 0 && addLeader)
                {
                    GameObject flag = (GameObject)GameObject.Instantiate(m_prefabFlag, soldier.Position, Quaternion.Euler(30, 45, 0));
                    flag.transform.parent = transform;

                    soldier.IsLeader = true;
                    soldier.Flag = flag;
                    soldier.Flag.renderer.enabled = false;

                    if (nameLeader != string.Empty)
                    {
                        flag.name = nameLeader;
                    }

                    newSquad.Leader = soldier;
                }

                // Without a leader every soldier of the squad has GiveReserve turned off.
                if (!addLeader)
                {
                    soldier.GiveReserve = false;
                }

                soldier.Squad = newSquad;
                soldier.SetTeamInformation(information);
                soldier.TextureOverride = information.TextureOverride;
                soldier.Initialize();
                newSquad.Add(soldier);
            }
        }

        m_squads.Add(newSquad);

        // With latePresenceBuild the caller must call BuildPresenceGrid itself.
        if (!latePresenceBuild)
        {
            newSquad.BuildPresenceGrid();
        }

        return newSquad;
    }

    /// <summary>
    /// Works like CreateASquadOf, except that instantiated units take a per-unit rotation, every
    /// non-zero team unit gets a red marker whatever the screen position, prefabs are always
    /// spawned or instantiated, and the presence grid is always built. orientation is read at each
    /// formation index, so it needs at least as many entries; the null default supplies just one.
    /// </summary>
    public Squad CreateAnOrientedSquadOf(UnityEngine.Object prefab, int team, Vector3 position, List<Vector3> formation, List<Quaternion> orientation, int alternativeIndex = 0, bool addLeader = true, string nameLeader = "")
    {
        if (formation == null)
        {
            formation = new List<Vector3>();
            formation.Add(Vector3.zero);
        }

        if (orientation == null)
        {
            orientation = new List<Quaternion>();
            orientation.Add(Quaternion.identity);
        }

        TeamInformation information = TeamInformations.Instance.GetInformation(team, alternativeIndex);
        Squad newSquad = new Squad(team, formation.Count);
        newSquad.TeamInformation = information;
        List<Vector3> usedPositions = new List<Vector3>();

        for (int i = 0; i < formation.Count; ++i)
        {
            Vector3 candidate = position + formation[i];
            Quaternion donneOrientation = orientation[i];
            if (team == 0)
            {
                usedPositions.Add(candidate);

                GameObject cross = PoolManager.Spawn(m_crossPrefab, candidate + new Vector3(0, 0.1f, 0), Quaternion.Euler(new Vector3(90, 0, 0)));
                cross.GetComponent<exSpriteAnimation>().PlayDefault();
            }
            else
            {
                GameObject cross = PoolManager.Spawn(m_crossRedPrefab, candidate + new Vector3(0, 0.1f, 0), Quaternion.Euler(new Vector3(90, 0, 0)));
                cross.GetComponent<exSpriteAnimation>().PlayDefault();
                cross.GetComponent<exSpriteAnimation>().playAutomatically = true;
            }
            if (prefab != null)
            {
                GameObject unitObject;

                // Pooled spawns do not receive the orientation; only the instantiate path uses it.
                if ((prefab as GameObject).GetComponent<PoolObject>() != null)
                {
                    unitObject = PoolManager.Spawn((GameObject)prefab);
                }
                else
                {
                    unitObject = (GameObject)GameObject.Instantiate(prefab, position, donneOrientation);
                }

                unitObject.name = string.Format("S{0}-{1}", m_squads.Count, i);
                UnitMonoBehaviour unitMono = unitObject.GetComponent<UnitMonoBehaviour>();
                unitMono.Unit.OriginalOffset = formation[i];
                unitMono.Unit.InitializePosition(candidate);
                unitMono.Unit.Squad = newSquad;
                unitMono.Unit.SetTeamInformation(information);
                unitMono.Unit.Initialize();
                newSquad.Add(unitMono.Unit);

                if (unitMono.Unit.IsSpecialUnit)
                {
                    newSquad.SpecialUnit = unitMono.Unit;
                }
            }
            else
            {
                Soldier soldier = new Soldier();

                soldier.OriginalOffset = formation[i];
                soldier.InitializePosition(candidate);

                if (i == 0 && team != 0 && addLeader)
                {
                    GameObject flag = (GameObject)GameObject.Instantiate(m_prefabFlag, soldier.Position, Quaternion.Euler(30, 45, 0));
                    flag.transform.parent = transform;

                    soldier.IsLeader = true;
                    soldier.Flag = flag;
                    soldier.Flag.renderer.enabled = false;

                    if (nameLeader != string.Empty)
                    {
                        flag.name = nameLeader;
                    }

                    newSquad.Leader = soldier;
                }

                if (!addLeader)
                {
                    soldier.GiveReserve = false;
                }

                soldier.Squad = newSquad;
                soldier.SetTeamInformation(information);
                soldier.TextureOverride = information.TextureOverride;
                soldier.Initialize();
                newSquad.Add(soldier);
            }
        }

        m_squads.Add(newSquad);


        newSquad.BuildPresenceGrid();

        return newSquad;
    }

    /// <summary>
    /// Compares the horizontal distance to the "TargetCamera" object, found once and cached, with
    /// twice the main camera's orthographic size: with size 10, anything closer than 20 units
    /// counts as on screen.
    /// </summary>
    bool IsOnScreen(Vector3 position)
    {
        if (m_cameraTarget == null)
        {
            m_cameraTarget = GameObject.Find("TargetCamera");
        }

        Vector3 diff = position - m_cameraTarget.transform.position;
        diff.y = 0f;

        return diff.magnitude < Camera.main.orthographicSize * 2;
    }

    /// <summary>
    /// Moves units on the positive side of the line's first normal into a new team 0 squad. Each
    /// unit's offset from the center of mass is projected on that normal, candidates are sorted
    /// ascending, and the highest positive ones are taken until half drops below zero, so up to
    /// Count / 2 + 1 units move; with 6 units, up to 4. A one-unit squad never splits. The special
    /// unit is detached first and reattached to whichever squad holds it afterwards.
    /// </summary>
    public void SplitSquadHalf(Squad squad, LineNormal line, out Squad otherSquad)
    {
        otherSquad = null;

        if (squad == null)
        {
            return;
        }

        Unit specialUnit = squad.SpecialUnit;
        if (squad.SpecialUnit != null)
        {
            squad.SpecialUnit = null;
        }

        TeamInformation originalInfos = squad.TeamInformation;

        Squad newSquad = new Squad(0);
        int half = squad.Count / 2;

        List<SplitCandidate> candidates = new List<SplitCandidate>();
        int i = squad.Count;

        while (--i >= 0)
        {
            Vector3 offset = squad[i].Position - squad.CenterOfMass;
            Vector3 normal = line.GetPoint(0).Normal;
            candidates.Add(new SplitCandidate(i, Vector3.Dot(offset, normal)));
        }

        candidates.Sort();

        List<int> toRemove = new List<int>();
        i = candidates.Count;

        while (--i >= 0)
        {
            // squad.Count stays constant in this loop, since units are removed only after it.
            if (squad.Count > 1 && candidates[i].m_matchingFactor > 0)
            {
                Unit unit = squad[candidates[i].m_id];
                newSquad.Add(unit);
                toRemove.Add(candidates[i].m_id);
                --half;

                if (half < 0)
                {
                    break;
                }
            }
        }

        // Indices are removed from highest to lowest so each removal leaves the remaining indices
        // valid.
        toRemove.Sort();
        i = toRemove.Count;

        while (--i >= 0)
        {
            squad.RemoveAt(toRemove[i]);
        }

        // When no unit moved, the empty squad is destroyed and the original keeps its special
        // unit, and otherSquad stays null.
        if (newSquad.Count == 0)
        {
            newSquad.OnDestroy();
            squad.SpecialUnit = specialUnit;
            return;
        }

        FinaliseSplitSquad(newSquad, squad, out otherSquad, originalInfos);

        if (specialUnit != null)
        {
            specialUnit.Squad.SpecialUnit = specialUnit;
        }
    }

    /// <summary>
    /// Puts the new squad at the front of the list and gives both squads the original team
    /// information. If the source squad is now empty it is removed and the new squad selected.
    /// Otherwise otherSquad becomes the larger squad, or the new one on a tie, and selection moves
    /// to the new squad only when it is the smaller.
    /// </summary>
    public void FinaliseSplitSquad(Squad newList, Squad squad, out Squad otherSquad, TeamInformation originalInfos)
    {
        otherSquad = null;

        m_squads.Insert(0, newList);

        newList.BuildPresenceGrid();
        newList.TeamInformation = originalInfos;

        if (squad.Count == 0)
        {
            CleanSquad(squad);
            CurrentSquad = newList;
        }
        else
        {
            squad.TeamInformation = originalInfos;
            squad.BuildPresenceGrid();

            if (newList.Count < squad.Count)
            {
                otherSquad = squad;
                CurrentSquad = newList;
            }
            else
            {
                otherSquad = newList;
            }
        }
    }

    /// <summary>
    /// Refuses to merge a squad into itself or when either squad has selection disabled, logging an
    /// error. The added squad takes the target's alternative index and has its textures refreshed,
    /// its units are appended, its special unit replaces the target's, and it is removed from the
    /// list. With move, the fallback movement regroups the merged squad around the target's old
    /// center; otherwise only its presence grid is rebuilt.
    /// </summary>
    internal void MergeSquads(Squad squadToAdd, Squad mergeInto, bool move = true)
    {
        if (squadToAdd == mergeInto
            || squadToAdd.DisableSelection
            || mergeInto.DisableSelection)
        {
            Logger.LogError("Same squad !!!", LogLevel.Error, "NONE");
            return;
        }

        LineNormal line = new LineNormal();
        line.AddPoint(new LineNormal.LinePointNormal() { Position = mergeInto.CenterOfMass });

        if (squadToAdd.SpecialUnit != null)
        {
            mergeInto.SpecialUnit = squadToAdd.SpecialUnit;
        }

        SetInformations(squadToAdd, mergeInto.TeamInformation.AlternativeIndex);
        ForceTextureUpdate(squadToAdd);
        mergeInto.AddRange(squadToAdd.Units);
        // The setter calls Select only on a change, so the explicit Select also covers a target
        // that was already selected.
        CurrentSquad = mergeInto;
        CurrentSquad.Select();

        CleanSquad(squadToAdd);

        if (move)
        {
            m_fallbackMovement.MoveGroup(CurrentSquad, line);
        }
        else
        {
            CurrentSquad.BuildPresenceGrid();
        }
    }

    /// <summary>
    /// A squad not in the list clears the selection; the UI line resets to the squad's center only
    /// when the selection changes.
    /// </summary>
    internal void SelectSquad(Squad squad)
    {
        if (!m_squads.Contains(squad))
        {
            CurrentSquad = null;
            return;
        }

        if (squad != CurrentSquad)
        {
            UI.Instance.LastLine = new LineNormal(squad.CenterOfMass);
        }

        CurrentSquad = squad;
    }

    /// <summary>
    /// Returns the first selectable squad in list order whose closest point is within its radius of
    /// pos; team -1 accepts any team.
    /// </summary>
    public Squad SquadAtPos(Vector3 pos, int team = -1)
    {
        foreach (Squad squad in m_squads)
        {
            if (squad.DisableSelection)
            {
                continue;
            }

            if (team != -1
                && team != squad.Team)
            {
                continue;
            }

            float distSq = squad.ClosestDistanceAroundSq(pos);

            if (distSq < squad.Radius * squad.Radius)
            {
                return squad;
            }
        }

        return null;
    }

    /// <summary>
    /// When no squad qualifies, the result is null and bestDistanceSq stays at float.MaxValue.
    /// </summary>
    public Squad ClosestSquadAtPosition(Vector3 pos, int team, out float bestDistanceSq)
    {
        bestDistanceSq = float.MaxValue;
        Squad result = null;

        foreach (Squad squad in m_squads)
        {
            if (squad.DisableSelection)
            {
                continue;
            }

            if (team != -1
                && team != squad.Team)
            {
                continue;
            }

            float distSq = squad.ClosestDistanceAroundSq(pos);

            if (distSq < bestDistanceSq)
            {
                result = squad;
                bestDistanceSq = distSq;
            }
        }

        return result;
    }

    public void StopCurrentSquad()
    {
        if (m_currentSquad != null)
        {
            m_currentSquad.Stop();
        }
    }

    /// <summary>
    /// Unlike MoveSquadCurrentFormation, this always moves and passes -1 as the random position
    /// radius.
    /// </summary>
    public bool MoveNonOptimisedSquadCurrentFormation(Squad squad, Vector3 destination)
    {
        if (squad == null)
        {
            return false;
        }

        squad.ClearPresenceGrid();

        squad.MoveTimer = 0;
        m_movement.MoveGroupCurrentFormation(squad, destination, -1);
        squad.LastDestination = destination;

        return true;
    }


    /// <summary>
    /// Throttled: a move happens only when the destination is more than 5 units from the last one
    /// or at least 0.5 s passed since the last move. A 3-unit change after 0.2 s returns false and
    /// is ignored.
    /// </summary>
    public bool MoveSquadCurrentFormation(Squad squad, Vector3 destination, float unitRandomPositionRadius = -1)
    {
        if (squad == null)
        {
            return false;
        }

        if (Vector3.Distance(squad.LastDestination, destination) > 5f || squad.MoveTimer >= 0.5f)
        {
            squad.ClearPresenceGrid();

            squad.MoveTimer = 0;
            m_movement.MoveGroupCurrentFormation(squad, destination, unitRandomPositionRadius);
            squad.LastDestination = destination;

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Same throttle with a 0.15 s timer, which must be strictly exceeded.
    /// </summary>
    public bool MoveSquadLastFormation(Squad squad, Vector3 destination)
    {
        if (squad == null)
        {
            return false;
        }

        if (Vector3.Distance(squad.LastDestination, destination) > 5f || squad.MoveTimer > 0.15f)
        {
            squad.ClearPresenceGrid();

            squad.MoveTimer = 0;
            m_movement.MoveGroupLastFormation(squad, destination);
            squad.LastDestination = destination;

            return true;
        }
        else
        {
            return false;
        }
    }

    public void MoveCurrentSquad(LineNormal line)
    {
        MoveSquad(m_currentSquad, line, false);
    }

    public void MoveCurrentSquad(Vector3 pos)
    {
        MoveSquad(m_currentSquad, pos);
    }

    /// <summary>
    /// Wraps a single point in a line so it takes the same path as line moves.
    /// </summary>
    public void MoveSquad(Squad squad, Vector3 pos)
    {
        LineNormal line = new LineNormal();
        line.AddPoint(new LineNormal.LinePointNormal() { Position = pos });
        MoveSquad(squad, line);
    }

    public void ResetUnitPosition(Squad squad, LineNormal line, Unit unitToReset)
    {
        // Empty or null squads are ignored.
        if (squad == null || squad.Count <= 0)
        {
            return;
        }

        squad.ClearPresenceGrid();
        m_movement.ResetUnitPosition(squad, line, unitToReset);
    }

    /// <summary>
    /// Tries the primary movement first. If it fails, the squad stops and the first point's normal
    /// is set from the squad's center to that point for a one-point line, or from the first to the
    /// last point otherwise; the fallback then runs. If that also fails, the selected squad is
    /// stopped and this squad's presence grid rebuilt.
    /// </summary>
    public void MoveSquad(Squad squad, LineNormal line, bool checkLinked = false)
    {
        if (squad == null || squad.Count <= 0)
        {
            return;
        }

        squad.ClearPresenceGrid();

        if (m_movement.MoveGroup(squad, line))
        {
            SetSpecialUnitDestination(squad);
        }
        else
        {
            squad.Stop();
            LineNormal.LinePointNormal start = line.GetPoint(0);

            if (line.PointCount == 1)
            {
                start.Normal = start.Position - squad.CenterOfMass;
            }
            else
            {
                start.Normal = line.GetPoint(line.PointCount - 1).Position - start.Position;
            }

            start.Normal.Normalize();

            if (!m_fallbackMovement.MoveGroup(squad, line))
            {
                StopCurrentSquad();
                squad.BuildPresenceGrid();
            }
            else
            {
                SetSpecialUnitDestination(squad);
            }
        }
    }

    /// <summary>
    /// Finds the unit whose destination is nearest the center of all destinations and swaps
    /// destinations with the special unit, so the special unit ends near the middle. If unit A
    /// heads 1 unit from the center and the special unit 4, they swap. A special unit that cannot
    /// move keeps its destination.
    /// </summary>
    void SetSpecialUnitDestination(Squad squad)
    {
        if (squad.SpecialUnit == null)
        {
            return;
        }

        if (!squad.SpecialUnit.CanMove)
        {
            return;
        }

        Unit closest = null;
        float bestDist = float.MaxValue;

        var squadSpecialDestination = squad.ComputeCenterOfDestination();

        Debug.DrawRay(squadSpecialDestination, Vector3.up, Color.blue, 2f);

        foreach (Unit u in squad.Units)
        {
            float dist = Vector3.Distance(u.Destination, squadSpecialDestination);

            if (dist < bestDist)
            {
                bestDist = dist;
                closest = u;
            }
        }

        if (closest != squad.SpecialUnit)
        {
            Debug.DrawRay(closest.Destination, Vector3.up, Color.cyan, 2f);

            Vector3 closestDestination = closest.Destination;
            closest.SetDestination(ref squad.SpecialUnit.Destination);
            squad.SpecialUnit.SetDestination(ref closestDestination);
        }
    }

    internal bool CouldUse(LineNormal line)
    {
        return Movement.CouldUse(CurrentSquad, line);
    }

    /// <summary>
    /// A position is free only when every squad reports it free.
    /// </summary>
    internal bool IsPositionFree(Vector3 pos)
    {
        foreach (Squad squad in m_squads)
        {
            if (!squad.IsPositionFree(pos))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Rejects positions closer than 0.75 × radius to any unit of squadToTest; with radius 2 that
    /// is 1.5 units, compared as a squared distance of 2.25.
    /// </summary>
    protected bool IsPositionAvailable(Vector3 position, List<Vector3> usedPositions, Squad squadToTest, float radius, bool checkPresence = true)
    {
        foreach (Unit u in squadToTest.Units)
        {
            if (Vector3.SqrMagnitude(position - u.Position) < (radius * 0.75f) * (radius * 0.75f))
            {
                return false;
            }
        }

        return IsPositionAvailable(position, usedPositions, radius, checkPresence);
    }

    /// <summary>
    /// A null usedPositions skips that check, and checkPresence adds the check against all squads.
    /// </summary>
    protected bool IsPositionAvailable(Vector3 position, List<Vector3> usedPositions, float radius, bool checkPresence = true)
    {
        if (usedPositions != null)
        {
            foreach (Vector3 usedPosition in usedPositions)
            {
                if (Vector3.SqrMagnitude(usedPosition - position) < (radius * 0.75f) * (radius * 0.75f))
                {
                    return false;
                }
            }
        }

        if (checkPresence)
        {
            return IsPositionFree(position);
        }

        return true;
    }

    internal void RemoveCurrentSquad()
    {
        RemoveSquad(CurrentSquad);
        CurrentSquad = null;
    }

    internal void RemoveSquad(Squad squad)
    {
        if (squad != null)
        {
            CleanSquad(squad);
        }
    }

    /// <summary>
    /// Calls the squad's OnDestroy before taking it out of the list.
    /// </summary>
    public void CleanSquad(Squad squad)
    {
        squad.OnDestroy();
        m_squads.Remove(squad);
    }

    void CleanSquad(int index)
    {
        m_squads[index].OnDestroy();
        m_squads.RemoveAt(index);
    }

    /// <summary>
    /// Assigns directly; no comparison with the current information is made.
    /// </summary>
    public void SetInformations(Squad squad, TeamInformation newInfos, bool force = false)
    {
        squad.TeamInformation = newInfos;
    }

    /// <summary>
    /// Looks up the information for the squad's team and given index and skips the assignment when
    /// it is unchanged, unless force is set.
    /// </summary>
    public void SetInformations(Squad squad, int alternativeIndex, bool force = false)
    {
        TeamInformation newInfos = TeamInformations.Instance.GetInformation(squad.Team, alternativeIndex);

        if (!force && newInfos == squad.TeamInformation)
        {
            return;
        }

        SetInformations(squad, newInfos, force);
    }

    public void ForceTextureUpdate(Squad squad)
    {
        foreach (Unit u in squad.Units)
        {
            u.ForceTextureUpdate();
        }
    }

    public int GetSoldierCount()
    {
        int count = 0;

        if (m_squads != null)
        {
            foreach (Squad squad in m_squads)
            {
                count += squad.Count;
            }
        }

        return count;
    }

    /// <summary>
    /// Sums unit counts over the squads returned by GetSquads for the given team.
    /// </summary>
    public int GetTeamSoldierCount(int i)
    {
        int count = 0;

        if (m_squads != null)
        {
            foreach (Squad squad in GetSquads(i))
            {
                count += squad.Count;
            }
        }

        return count;
    }

    public void LoadPrefabs()
    {
        m_prefabFlag = Resources.Load("Soldiers/flag") as GameObject;
    }

    /// <summary>
    /// Forces each team 0 squad to fetch its information again, and gives its special unit the
    /// freshly fetched information too.
    /// </summary>
    internal void UpdatePlayerInformations()
    {
        foreach (Squad s in m_squads)
        {
            if (s.Team == 0)
            {
                SetInformations(s, s.TeamInformation.AlternativeIndex, true);

                if (s.SpecialUnit != null)
                {
                    TeamInformation newInfo = TeamInformations.Instance.GetInformation(s.Team, s.TeamInformation.AlternativeIndex);
                    s.SpecialUnit.SetTeamInformation(newInfo);
                }
            }
        }
    }

    internal List<Squad> GetSquads(int team)
    {
        List<Squad> result = new List<Squad>();

        foreach (Squad squad in m_squads)
        {
            if (squad.Team == team)
            {
                result.Add(squad);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the special unit of the first team 0 squad that has one; the as cast gives null when
    /// that unit is not a Mercenary.
    /// </summary>
    public Mercenary GetCurrentMercenary()
    {
        List<Squad> squads = GetSquads(0);

        foreach (Squad squad in squads)
        {
            if (squad.SpecialUnit != null)
            {
                return squad.SpecialUnit as Mercenary;
            }
        }

        return null;
    }

    /// <summary>
    /// Every squad whose team is not 0 counts as an enemy.
    /// </summary>
    internal List<Squad> GetSquadEnemies()
    {
        List<Squad> result = new List<Squad>();

        foreach (Squad squad in m_squads)
        {
            if (squad.Team != 0)
            {
                result.Add(squad);
            }
        }

        return result;
    }

    public void AddDeadMark(Vector3 position, float size, bool lead, Color color, float splashTimer)
    {
        m_feedbacksManager.AddDeadMark(position, size, lead, color, splashTimer);
    }
}
