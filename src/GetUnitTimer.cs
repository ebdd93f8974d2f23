using UnityEngine;

/// <summary>
/// Get if a value of a timer is greater than a value.
/// </summary>
[System.Serializable]
[CategorizeClass("Micro/Generic")]
public class GetUnitTimer : BehaviorNode
{
    /// <summary>
    /// Name of the timer
    /// </summary>
    public string TimerName;

    /// <summary>
    /// Treshold where the value of the timer belong.
    /// </summary>
    public float TimerTestValue;
    /// <summary>
    /// Is the value of the timer have to be greater or not.
    /// </summary>
    public bool Over;

    /// <summary>
    /// Getter for the size of the node.
    /// </summary>
    public override Vector2 EditorSize
    {
        get { return new Vector2(310, 90); }
    }

    /// <summary>
    /// Called evety node's ticks.
    /// </summary>
    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        GenericUnit unit = squad.FirstUnit as GenericUnit;

        // A timer that does not exist yet counts as passing, so the node returns Success before
        // SetUnitTimer has created it.
        if (unit.Timers.ContainsKey(TimerName))
        {
            return Check(unit);
        }
        else
        {
            return NodeState.Success;
        }
    }

    /// <summary>
    /// Comparisons are strict: with TimerTestValue 5, a timer at exactly 5 fails both the Over and
    /// the under test.
    /// </summary>
    private NodeState Check(GenericUnit unit)
    {
        float value = 0;

        if (unit.Timers.TryGetValue(TimerName, out value))
        {
            if (Over)
            {
                if (value > TimerTestValue)
                {
                    return NodeState.Success;
                }
            }
            else
            {
                if(value < TimerTestValue)
                {
                    return NodeState.Success;
                }
            }

            // Reached when the timer exists but is on the wrong side of the threshold.
            return NodeState.Fail;
        }
        else
        {
            return NodeState.Success;
        }
    }

    /// <summary>
    /// Create a copy of the current node.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        var clone = new GetUnitTimer()
        { Over = this.Over,
          TimerTestValue = this.TimerTestValue,
          TimerName = this.TimerName
        };

        return clone;
    }
}
