using UnityEngine;

/// <summary>
/// Play a Unit event.
/// </summary> 
[System.Serializable]
[CategorizeClass("Micro/Generic")]
public class PlayEvent : BehaviorNode
{
    /// <summary>
    /// Name of the event to play.
    /// The name is associate with an event stored in the UnitEventsManager.
    /// </summary>
    public string EventName;

    /// <summary>
    /// Refer also to the name of the event to play.
    /// ChildName is the name of the new gameobject which cornains the components to play.
    /// </summary>
    public string ChildName;

    #region OnInspector variables.
    /// <summary>
    /// Default constructor.
    /// </summary>
    public PlayEvent() {}

    /// <summary>
    /// Used by CopyInternal so a clone targets the same event and child.
    /// </summary>
    public PlayEvent(string eventName, string childName)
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
            return s_orangeColor;
        }
    }
    
    /// <summary>
    /// Is the node state running?
    /// </summary>
    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        // The event is played on the first unit only, not on every unit of the squad.
        Unit unit = squad.FirstUnit;

        // The unit is passed with an as-cast, so a unit that is not a GenericUnit is passed as
        // null.
        UnitEvent unitEvent = UnitEventsManager.Instance.CallEvent(EventName, unit.GameObject, ChildName, unit as GenericUnit);
        // The returned event is handed back to the unit so it can track the feedback it started.
        unit.StartEventFeedback(unitEvent);

        // Always succeeds and fires the event again on every tick this node is reached.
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
        var clone = new PlayEvent(EventName, ChildName);
        return clone;
    }
}
