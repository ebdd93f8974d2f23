using UnityEngine;

/// <summary>
/// Set the value of the timer to a default value if a value is crescent or descrescent of a treshold.
/// </summary>
[System.Serializable]
[CategorizeClass("Micro/Generic")]
public class SetUnitTimer : BehaviorNode
{
    /// <summary>
    /// Name of the timer
    /// </summary>
    public string TimerName;

    /// <summary>
    /// Default value of the Timer.
    /// </summary>
    public float TimerDefaultValue;

    public bool Crescent;
    /// <summary>
    /// Treshold where the value of the timer less.
    /// If Crescent == true, so Treshold is the critical point to down to the timer default value.
    /// Else Treshold is the critical point to up to the timer default value.
    /// </summary>
    public float Treshold;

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

        // The first run only creates the timer at its default value; thresholds are checked from
        // the next run on.
        if (unit.Timers.ContainsKey(TimerName))
        {
            UpdateTimer(unit);
        }
        else
        {
            unit.Timers.Add(TimerName, TimerDefaultValue);
        }

        // Always succeeds, whether the timer was created, reset or left alone.
        return NodeState.Success;
    }

    /// <summary>
    /// This node never advances the timer; it only snaps it back to the default once it passes the
    /// threshold.
    /// </summary>
    private void UpdateTimer(GenericUnit unit)
    {
        float value = 0;

        if (unit.Timers.TryGetValue(TimerName, out value))
        {
            if(Crescent)
            {
                // Strict test: with Crescent on and Treshold 10, a value of exactly 10 is kept and
                // 10.1 is reset.
                if(value > Treshold)
                {
                    unit.Timers[TimerName] = TimerDefaultValue;
                }
            }
            else
            {
                // Mirror case for a falling timer: values strictly below Treshold are reset.
                if(value < Treshold)
                {
                    unit.Timers[TimerName] = TimerDefaultValue;
                }
            }
        }
    }

    /// <summary>
    /// Create a copy of the current node.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        var clone = new SetUnitTimer()
        {
            Crescent = this.Crescent,
            Treshold = this.Treshold,
            TimerName = this.TimerName,
            TimerDefaultValue = this.TimerDefaultValue
        };

        return clone;
    }
}
