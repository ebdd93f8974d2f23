/*
 * Action node that drops the boss squad into the level on its first update. It creates the boss at
 * the current capture point or at the Start object, lifts and turns each unit, gives each one a
 * fall animation and starts a coroutine that unpauses the squad once every unit has landed. The
 * squad is also stored in SpawnAction.LastCreatedSquad and passed to AddOutObject, and a target
 * marker can be shown at the start point. Later updates do nothing and return Success.
 */
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;
[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SpawnBoss : BehaviorNode, IOutableBehavior
{
    [Browsable(false)]
    [XmlIgnore]
    public static Squad LastCreatedSquad;
    [Order(2)]
    public string DestinationStr;
    [Order(3)]
    public string Script;
    [Order(1)]
    public string WorldTagName;
    bool m_isSpawnInitilized;
    private Squad m_squadCreated;
    bool m_spawnFinished;
    float time;

    UnitAnimation m_animation;

    private readonly Vector3 m_destination;
    private readonly BehaviorNode m_node;
    private readonly Vector3 m_position;
    private readonly int m_quantity;
    [Order(4)]
    public float FallingTime;
    [Order(5)]
    public float LandingSmokeScale;
    [Order(6)]
    public float FallingHeight;
    [Order(7)]
    public bool DisplayTarget;
    GameObject m_cross;
    private string m_nodeDestinationGuid;

    public SpawnBoss()
    {
    }

    /// <summary>
    /// Resolves points at construction: the position from the scene object named worldtagName and
    /// the destination from a spawn-point tag, which falls back to worldtagName when empty. A
    /// missing object makes this constructor throw.
    /// </summary>
    public SpawnBoss(int quantity, string worldtagName, string destination, BehaviorNode node = null)
    {
        m_quantity = quantity;
        m_position = GameObject.Find(worldtagName).transform.position;
        WorldTagName = worldtagName;
        DestinationStr = destination;

        if (string.IsNullOrEmpty(DestinationStr))
        {
            DestinationStr = WorldTagName;
        }

        m_destination = GameplayHelper.GetSpawnPoint(DestinationStr).position;
        m_node = node;
    }

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(200, 160);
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
        // Guard so the boss is created only once per node instance; every update, the first
        // included, returns Success.
        if (!m_isSpawnInitilized)
        {
            GameObject start = null;
            if (CapturePoint.CurrentPoint == null)
            {
                start = GameObject.Find("Start");
            }
            else
            {
                start = CapturePoint.CurrentPoint.gameObject;
            }

            // With a player to attack, the boss is built from that player's SaveBossData;
            // otherwise Create gets the start object alone.
            if (LevelAttack.PlayerToAttack == null)
            {
                m_squadCreated = BossGeneric.Create(start.gameObject);
            }
            else
            {
                m_squadCreated = BossGeneric.Create(start.gameObject, LevelAttack.PlayerToAttack.SaveBossData);
            }

            // Tutorial step 3 advances to 4 when the boss appears; other steps are left as they
            // are.
            if (GameTools.Player != null && GameTools.Player.BossTutoStep == 3)
            {
                GameTools.Player.BossTutoStep = 4;
            }


            foreach (Unit u in m_squadCreated.Units)
            {
                // Each unit starts FallingHeight above its spawn point, and the 180 degree turn
                // about the up axis reverses its facing.
                u.Position = u.Position + new Vector3(0, FallingHeight, 0);
                u.GameObject.transform.Rotate(Vector3.up, 180);
            }

            m_squadCreated.ShowWarningUI = true;
            m_squadCreated.ShowWarningUITexture = "Warning_0004";

            SpawnAction.LastCreatedSquad = m_squadCreated;

            AddOutObject(m_squadCreated);
            // A single animation object is shared by every unit; their existing animations are
            // cleared first so it is the only one.
            m_animation = new SpawnFallAnimation(LandingSmokeScale, FallingHeight, FallingTime);

            foreach (Unit u in m_squadCreated.Units)
            {
                u.Animations.Clear();
                u.Animations.Add(m_animation);
            }

            m_isSpawnInitilized = true;

            // The node is not a MonoBehaviour, so the ClassicGameplay instance hosts the
            // coroutine.
            ClassicGameplay.Instance.StartCoroutine(FallAnimation(m_squadCreated));


            if (DisplayTarget)
            {
                GameObject target = GameObjectExtension.Instantiate("TargetTank", start.transform.position + new Vector3(0, 0.1f, 0),
                    Quaternion.identity);
                
                target.AddComponent<DestroyDelay>();
                // The marker lives for the summed durations of its first and third sprite
                // animations before DestroyDelay removes it.
                target.GetComponent<DestroyDelay>().TimeToLive_s = target.GetComponentInChildren<SpriteAnimable>().Animations[0].AnimDuration +
                                                                   target.GetComponentInChildren<SpriteAnimable>().Animations[2].AnimDuration;
                target.GetComponentInChildren<SpriteAnimable>().DefaultAnimation = "TankShoot";
                target.GetComponentInChildren<SpriteAnimable>().enabled = true;


                target.transform.localScale = new Vector3(2, 2, 2);
            }
        }

        return NodeState.Success;
    }

    /// <summary>
    /// Checks once per frame until no unit still has an animation named SpawnFallAnimation, then
    /// unpauses the squad; a squad with no units skips the loop and is unpaused at once.
    /// </summary>
    IEnumerator FallAnimation(Squad squadCreated)
    {
        int ready = 0;

        while (ready < squadCreated.Units.Count)
        {
            // The count restarts each frame, so only the current frame's units are counted.
            ready = 0;
            foreach (Unit u in squadCreated.Units)
            {
                if (u.GetAnimation("SpawnFallAnimation") == null)
                {
                    ready++;
                }
            }
            yield return null;
        }

        squadCreated.Paused = false;
        Object.Destroy(m_cross);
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

        // The constructor repeats the scene lookups, so copying needs the same scene objects to
        // exist.
        var copy = new SpawnBoss(m_quantity, WorldTagName, DestinationStr, node)
        {
            Script = Script,
            NodeDestinationGuid = NodeDestinationGuid
        };

        copy.FallingTime = FallingTime;
		copy.LandingSmokeScale = LandingSmokeScale;
		copy.FallingHeight = FallingHeight;
        copy.DisplayTarget = DisplayTarget;
        
        return copy;
    }
}
