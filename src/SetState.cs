using UnityEngine;

/// <summary>
/// Set the state of the unit once enough ticks and time have passed.
/// </summary>
[System.Serializable]
[CategorizeClass("Micro/Generic")]
public class SetState : BehaviorNode
{
    /// <summary>
    /// Sate to set to the unit.
    /// </summary>
    public string StateName;
    public int Count;
    public float Delay;

    #region OnInspector variables
    /// <summary>
    /// Getter for the size of the node.
    /// </summary>
    public override Vector2 EditorSize
    {
        get { return new Vector2(310, 90); }
    }

    public override Color Color { get { return Color.green; } }
    #endregion

    private Unit m_unit;
    private int m_count;
    private float m_delay;
    private float m_lastTime;

    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        m_unit = squad.FirstUnit;

        // m_lastTime starts at 0, so the first tick sees a large gap.
        float diffTime = Time.time - m_lastTime;
        // Gaps over one second count as 0.001 s, so the first tick or a pause does not satisfy
        // Delay at once.
        if (diffTime > 1.0f)
        {
            diffTime = 0.001f;
        }

        m_delay += diffTime;


        m_lastTime = Time.time;

        m_count++;

        // Both limits are strict: with Count 3 the state is set on the fourth tick at the
        // earliest. Counters restart only after success.
        if (m_count > Count && m_delay > Delay)
        {
            m_count = 0;
            m_delay = 0;
            m_unit.State = StateName;
            return NodeState.Success;
        }

        // Fails on every tick that does not yet set the state.
        return NodeState.Fail;
    }

    public override void Reset()
    {

    }

    /// <summary>
    /// Create a copy of the current node.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        var clone = new SetState()
        {
            StateName = this.StateName,
            Count = Count,
            Delay= Delay
        };
        return clone;
    }
}
