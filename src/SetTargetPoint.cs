using UnityEngine;

/// <summary>
/// Set the target of the Unit.
/// </summary>
[System.Serializable]
[CategorizeClass("Micro/Generic")]
public class SetTargetPoint : BehaviorNode
{
    /// <summary>
    /// Point where the Unit have to go.
    /// </summary>
    public Vector3 Point;

    /// <summary>
    /// Is the Point will be the intial position of the Unit.
    /// </summary>
    public bool InitialPoint;

    /// <summary>
    /// Do the point will be the Player position.
    /// </summary>
    public bool PlayerIsTarget;

    /// <summary>
    /// Getter for the size of the node.
    /// </summary>
    public override Vector2 EditorSize
    {
        get { return new Vector2(310, 90); }
    }

    /// <summary>
    /// Update Block.
    /// </summary>
    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        GenericUnit unit = squad.FirstUnit as GenericUnit;

        // PlayerIsTarget overrides InitialPoint and Point.
        if(PlayerIsTarget)
        {
            // Squad index 0 is used as the player's squad. When it or its first unit is missing,
            // the target stays unchanged but the node still succeeds.
            if (SoldiersManager.Instance.GetSquad(0) != null && SoldiersManager.Instance.GetSquad(0).FirstUnit != null)
            {
                unit.TargetPoint = SoldiersManager.Instance.GetSquad(0).FirstUnit.Position;
            }
            return NodeState.Success;
        }

        // InitialPoint sends the unit back to where it started; otherwise the fixed Point is used.
        if (InitialPoint)
        {
            unit.TargetPoint = unit.InitialPosition;
        }
        else
        {
            unit.TargetPoint = Point;
        }

        return NodeState.Success;
    }

    /// <summary>
    /// Create a copy of the current node.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        var clone = new SetTargetPoint()
        {
            PlayerIsTarget = this.PlayerIsTarget,
            InitialPoint = this.InitialPoint,
            Point = this.Point
        };
        return clone;
    }
}
