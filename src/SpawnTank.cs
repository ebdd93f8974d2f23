/*
 * Editor node, drawn in red under Micro/Gameplay, whose update returns Success at once without
 * touching the scene. Its index, world tag and fall-animation flag are set by the constructor and
 * passed on by CopyInternal; the GUID behind NodeDestinationGuid is not copied.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SpawnTank : BehaviorNode, IOutableBehavior
{
    [Order(1)]
    public int Index;

    [Order(2)]
    public string WorldTagName;

    [Order(3)]
    public bool WithFallAnimation;

    bool m_isSpawnInitilized;
    bool m_spawnFinished;
    private string m_nodeDestinationGuid;
    Squad m_squadCreated;

    public SpawnTank()
    {
    }

    public SpawnTank(int index, string worldTagName, bool withFallAnimation)
    {
        Index = index;
        WorldTagName = worldTagName;
        WithFallAnimation = withFallAnimation;
    }

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(250, 80);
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

    protected override NodeState UpdateInternal()
    {
        return NodeState.Success;
    }

    #region implemented abstract members of BehaviorNode

    protected override BehaviorNode CopyInternal()
    {
        return new SpawnTank(Index, WorldTagName, WithFallAnimation);
    }

    #endregion
}
