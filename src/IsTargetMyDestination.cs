using UnityEngine;

/// <summary>
/// Check if the unit has only one waypoint left.
/// </summary>
[System.Serializable]
[CategorizeClass("Micro/Generic")]
public class IsTargetMyDestination : BehaviorNode
{
    /// <summary>
    /// Is the node state running?
    /// </summary>
    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        GenericUnit genericUnit = squad.FirstUnit as GenericUnit;

        // Only exactly one remaining waypoint succeeds; zero waypoints fails as well.
        if (genericUnit.WayPointCount() == 1)
        {
            return NodeState.Success;
        }
        else
        {
            return NodeState.Fail;
        }
    }

    /// <summary>
    /// Create a copy of the current node.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        var clone = new IsTargetMyDestination();
        return clone;
    }
}
