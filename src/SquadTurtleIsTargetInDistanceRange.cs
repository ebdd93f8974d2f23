/*
 * Succeeds and sets the owner's TargetSquad when an enemy is within Distance, and fails otherwise.
 * With both global names set, it reads the distance and squad from tree globals. Without them, it
 * checks every unit of each squad from GetSquads(0) against the owner's FirstUnit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadTurtleIsTargetInDistanceRange : BehaviorNode, IOutableBehavior
{
    public string DistanceName;
    public string SquadName;
    public float Distance;

    private string m_nodeDestinationGuid;
    /// <summary>
    /// Hidden from property grids; the node only stores it.
    /// </summary>
    [Browsable(false)]
    public string NodeDestinationGuid
    {
        get { return m_nodeDestinationGuid; }
        set { m_nodeDestinationGuid = value; }
    }

    public override UnityEngine.Vector2 EditorSize
    {
        get
        {
            return new UnityEngine.Vector2(250f, 80f);
        }
    }

    public SquadTurtleIsTargetInDistanceRange()
    {
    }

    protected override NodeState UpdateInternal()
    {
        Squad squad = BehaviorNode.CurrentOwner as Squad;
        List<Squad> ennemies = SoldiersManager.Instance.GetSquads(0);

        if (!String.IsNullOrEmpty(DistanceName) && !String.IsNullOrEmpty(SquadName))
        {
            // The global is compared with Distance squared, so it must hold a squared distance:
            // Distance 10 needs a value below 100. Unboxing throws unless it holds a float.
            float distance = (float)BehaviorTree.CurrentTree.GetGlobalVar(DistanceName);
            Squad squad2 = BehaviorTree.CurrentTree.GetGlobalVar(SquadName) as Squad;
            if ((distance < (Distance * Distance)) && squad2 != null)
            {
                squad.TargetSquad = squad2;

                return NodeState.Success;
            }
        }
        else
        {
            foreach (Squad ennemy in ennemies)
            {
                // The first unit found in range decides the target, in list order.
                foreach (Unit unit in ennemy.Units)
                {
                    UnityEngine.Vector3 distVec = unit.Position - squad.FirstUnit.Position;
                    if (distVec.sqrMagnitude < (Distance * Distance))
                    {
                        squad.TargetSquad = ennemy;

                        return NodeState.Success;
                    }
                }
            }
        }
        return NodeState.Fail;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        SquadTurtleIsTargetInDistanceRange node = new SquadTurtleIsTargetInDistanceRange()
        {
            Distance = Distance,
        };
        node.DistanceName = DistanceName;
        node.SquadName = SquadName;
        return node;
    }
}
