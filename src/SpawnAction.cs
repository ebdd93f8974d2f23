/*
 * Action node that spawns an enemy squad in a single update. It resolves spawn and destination
 * points from world tags unless built with a fixed position, builds formation slots, moves the
 * leader slot to the front, trims to the requested quantity and may swap to the BlackSquad team at
 * random. The new squad is sent to its destination, given copies of the attached node and the
 * script's actions, flagged with a warning marker outside cinematics and stealth, stored in
 * LastCreatedSquad and passed to AddOutObject.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;
[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SpawnAction : BehaviorNode, IOutableBehavior
{
    /// <summary>
    /// Static and shared by every SpawnAction; SpawnBoss writes it too, so it holds the squad
    /// spawned most recently by either.
    /// </summary>
    [XmlIgnore]
    [Browsable(false)]
    public static Squad LastCreatedSquad;

    private Vector3 m_destination;
    /// <summary>
    /// Optional behaviour added to each spawned squad as a fresh Copy, so spawned squads do not
    /// share one instance.
    /// </summary>
    private readonly BehaviorNode m_node;
    private Vector3 m_position;
    /// <summary>
    /// Zero, as left by the parameterless constructor, means the formation slots are not trimmed.
    /// </summary>
    private readonly int m_quantity;
    [Order (5)]
    public string NameLeader;
    [Order(4)]
    public string DestinationStr;
    [Order(2)]
    public string Formation;
    /// <summary>
    /// Slot of the leader in the formation: above 0 moves that slot to the front and must be below
    /// the slot count; -1 spawns without a leader.
    /// </summary>
    [Order(3)]
    public int LeaderPosition;
    [Order(5)]
    public string Script;
    [Order(1)]
    public string WorldTagName;
    
    
    
    string m_nodeDestinationGuid;
    /// <summary>
    /// True only for the fixed-position constructor and copies of such nodes; otherwise the tag
    /// lookups run on every update.
    /// </summary>
    bool m_positionInitialized;

    public SpawnAction()
    {
    }

    /// <summary>
    /// The destination is set equal to the position, so a squad from this constructor is not moved
    /// after spawning.
    /// </summary>
    public SpawnAction(int quantity, Vector3 position, string formation, int leaderPosition, BehaviorNode node = null)
    {
        m_quantity = quantity;
        m_position = position;
        Formation = formation;
        m_destination = position;
        LeaderPosition = leaderPosition;
        m_node = node;

        m_positionInitialized = true;
    }

    public SpawnAction(int quantity, string worldtagName, string formation, int leaderPosition, string destination, BehaviorNode node = null)
    {
        m_quantity = quantity;
        Formation = formation;
        WorldTagName = worldtagName;
        DestinationStr = destination;
        LeaderPosition = leaderPosition;
        m_node = node;
    }

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(260, 135);
        }
    }

    [XmlIgnore]
    public override Color Color
    {
        get
        {
            return Color.red;
        }
    }

    [Browsable(false)]
    public string NodeDestinationGuid
    {
        get { return m_nodeDestinationGuid; }
        set
        {
            m_nodeDestinationGuid = value;
        }
    }

    #region implemented abstract members of BehaviorNode

    public override void Initialize()
    {
    }

    protected override NodeState UpdateInternal()
    {
        if (!m_positionInitialized)
        {
            // An empty WorldTagName leaves m_position unchanged, which is the zero vector for a
            // node built without a position.
            if (!string.IsNullOrEmpty(WorldTagName))
            {
                Transform spawnPoint = GameplayHelper.GetSpawnPoint(WorldTagName);

                if (spawnPoint == null)
                {
                    // A missing tag logs an error and fails the node before anything is spawned.
                    Debug.LogError("can't find " + WorldTagName);
                    return NodeState.Fail;
                }

                m_position = spawnPoint.transform.position;
            }

            if (!string.IsNullOrEmpty(DestinationStr))
            {
                Transform tdestination = GameplayHelper.GetSpawnPoint(DestinationStr);

                if (tdestination == null)
                {
                    Debug.LogError("can't find " + DestinationStr);
                    return NodeState.Fail;
                }

                m_destination = tdestination.transform.position;
            }
        }


        // The formation is built for the vector from spawn point to destination; equal points give
        // a zero vector.
        var positions = FormationsManager.GetFormation(Formation, m_destination - m_position);
        // Circle formations are recognised by substring in three spellings and are never swapped
        // to the BlackSquad team.
        var circle = Formation.Contains("circle") || Formation.Contains("Cercle") || Formation.Contains("cercle");
        
        // Example: slots [a,b,c,d] with LeaderPosition 2 become [c,a,b,d], so slot 0 goes to the
        // leader.
        if(LeaderPosition > 0)
        {
            var leaderPosition = positions[LeaderPosition];
            positions.RemoveAt(LeaderPosition);
            positions.Insert(0, leaderPosition);
        }
            
        // The start index works out to m_quantity, so every slot from there on is dropped: 6 slots
        // with quantity 4 remove 2 and keep the first 4, leader included.
        if(m_quantity != 0 && m_quantity < positions.Count)
            positions.RemoveRange(positions.Count - (positions.Count - m_quantity), positions.Count - m_quantity);
        
        // CreateASquadOf reads the shared CurrentEnemyTeam, so its value is saved here and
        // restored right after the squad is created.
        int teamIndex = TeamInformations.Instance.CurrentEnemyTeam;
        // The integer overload returns 0 to 99, so with BlackSquadPercent 5 only 95 to 99 pass the
        // test below: 5 chances in 100.
        float value = UnityEngine.Random.Range(0, 100);

        if (GlobalsVariables.BlackSquadPercent > 0 && value > 99 - GlobalsVariables.BlackSquadPercent && !circle)
        {
            // This writes the node's own field, so after one swap later updates of this node also
            // spawn without a leader and skip the leader reorder.
            LeaderPosition = -1; 
            TeamInformations.Instance.CurrentEnemyTeam = TeamInformations.Instance.GetEnemyIndex("BlackSquad");
        }

        Squad s =
            SoldiersManager.Instance.CreateASquadOf(null, TeamInformations.Instance.CurrentEnemyTeam, m_position,
                positions, alternativeIndex: 0, addLeader: LeaderPosition != -1, nameLeader: NameLeader, latePresenceBuild: false, noSquadCollider: false, displayCross: true);

        TeamInformations.Instance.CurrentEnemyTeam = teamIndex;

        // Squads spawned within 1 unit of their destination are left where they are.
        if (Vector3.Distance(m_destination, m_position) > 1)
        {
            SoldiersManager.Instance.MoveSquadCurrentFormation(s, m_destination);
        }

        LastCreatedSquad = s;


        if (m_node != null)
        {
            s.AddBehaviorNode(m_node.Copy());
        }

        if (!string.IsNullOrEmpty(Script))
        {
            ScriptAsset scriptAsset = ScriptAssetsManager.GetScript(Script);

            // Each action of the named script is copied onto the squad, in the script's order and
            // after m_node.
            foreach (BehaviorNode node in scriptAsset.Actions)
            {
                s.AddBehaviorNode(node.Copy());
            }
        }

        // The marker is instantiated, parented under the scene object named WarningsParent and
        // bound to the squad before Initialize runs.
        if ((ClassicGameplay.Instance.State != ClassicGameplay.GameState.Cinematic) && !GlobalsVariables.Stealth)
        {
            GameObject warningsParent = GameObject.Find("WarningsParent");

            GameObject prefabWarningMapPoint = 
                GameObjectExtension.Instantiate("Feedbacks/WarningUI", Vector3.zero, Quaternion.identity);

            Warning warningMapPoint = prefabWarningMapPoint.GetComponent<Warning>();

            warningMapPoint.Squad = s;
            prefabWarningMapPoint.SetParentNGUI(warningsParent);
            warningMapPoint.Initialize();
        }
        AddOutObject(s);
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    #endregion

    protected override BehaviorNode CopyInternal()
    {
        BehaviorNode node = null;

        if (m_node != null)
        {
            node = m_node.Copy();
        }

        // Copies go through the tag constructor and then take over the resolved points and the
        // init flag, so a fixed-position node stays fixed.
        var copy = new SpawnAction(m_quantity, WorldTagName, Formation, LeaderPosition, DestinationStr, node)
        {
            Script = Script,
            NodeDestinationGuid = NodeDestinationGuid
        };

        copy.NameLeader = NameLeader;
        copy.m_position = m_position;
        copy.m_destination = m_destination;
        copy.m_positionInitialized = m_positionInitialized;

        return copy;
    }
}
