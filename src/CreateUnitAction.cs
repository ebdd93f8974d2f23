/*
 * Behaviour node that spawns one unit of the chosen type and index at the world tag's spawn point.
 * It hands the resulting squad on as an out object for later nodes. It logs and fails when the tag
 * has no spawn point.
 */
using System;
using System.ComponentModel;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class CreateUnitAction : BehaviorNode, IOutableBehavior
{
    public enum UnitType
    {
        Tank,
        Canon,
        Turret,
        Bunker
    }

    [Order(1)]
    public UnitType Type;

    [Order(2)]
    public int Index;

    [Order(3)]
    public string WorldTagName;

    string m_nodeDestinationGuid;

    /// <summary>
    /// This is hidden from property browsing but still copied by CopyInternal.
    /// </summary>
    [Browsable(false)]
    public string NodeDestinationGuid
    {
        get { return m_nodeDestinationGuid; }
        set { m_nodeDestinationGuid = value; }
    }

    protected override NodeState UpdateInternal()
    {
        Transform spawnPoint = GameplayHelper.GetSpawnPoint(WorldTagName);
        if (spawnPoint == null)
        {
            Debug.LogError("can't find " + WorldTagName);
            return NodeState.Fail;
        }

        Squad squad;
        switch (Type)
        {
            case UnitType.Tank:
                // A tank is created from the tag name, not the spawn position, yet the spawn point
                // lookup above still makes a missing tag fail.
                squad = Tank.Create(WorldTagName, Index);
                break;
            case UnitType.Canon:
                // Canon.Create returns an object whose Squad is taken, while the other creators
                // return the squad directly.
                squad = Canon.Create(spawnPoint.position, Index).Squad;
                break;
            case UnitType.Turret:
                squad = Turret.Create(spawnPoint.position, Index);
                break;
            // Any value other than the first three, Bunker included, builds a bunker.
            default:
                squad = Bunker.Create(spawnPoint.position, Index);
                break;
        }

        AddOutObject(squad);
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new CreateUnitAction() { Type = Type, Index = Index, WorldTagName = WorldTagName, NodeDestinationGuid = NodeDestinationGuid };
    }
}
