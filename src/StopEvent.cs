using UnityEngine;

/// <summary>
/// Stop a Unit event.
/// </summary> 
[System.Serializable]
[CategorizeClass("Micro/Generic")]
public class StopEvent : BehaviorNode
{
    /// <summary>
    /// Name of the event to stop.
    /// The name is associate with an event stored in the UnitEventsManager.
    /// </summary>
    public string EventName;

    /// <summary>
    /// Refer also to the name of the event to stop.
    /// ChildName is the name of the gameobject which cornains the components to stop.
    /// </summary>
    public string ChildName;

    #region OnInspector variables.
    /// <summary>
    /// Default constructor.
    /// </summary>
    public StopEvent() { }

    public StopEvent(string eventName, string childName)
    {
        EventName = eventName;
        ChildName = childName;
    }

    /// <summary>
    /// Yeay it's orange.
    /// </summary>
    private static Color s_orangeColor = new Color(1.0f, 0.6f, 0.25f);

    /// <summary>
    /// Getter for the size of the node.
    /// </summary>
    public override Vector2 EditorSize
    {
        get { return new Vector2(310, 65); }
    }

    /// <summary>
    /// Return the colo
    /// </summary>
    public override Color Color
    {
        get
        {
            //the return color.
            return Color.Lerp(s_orangeColor, Color.black, 0.3f);
        }
    }

    /// <summary>
    /// Is the node state running?
    /// </summary>
    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        Unit unit = squad.FirstUnit;

        // The null is cast to GenericUnit so the call binds to that parameter type; no unit is
        // passed to the stop call.
        UnitEvent unitEvent = UnitEventsManager.Instance.CallStopEvent(EventName, unit.GameObject, ChildName, (GenericUnit)null);
        // The unit is told which event stopped so it can end the matching feedback.
        unit.StopEventFeedback(unitEvent);

        // Always succeeds, whether or not the event was playing.
        return NodeState.Success;
    }
    #endregion

    public override void Reset()
    {

    }

    /// <summary>
    /// Create a copy of the current node.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        var clone = new StopEvent(EventName, ChildName);
        return clone;
    }
}
