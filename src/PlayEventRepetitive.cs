using UnityEngine;

/// <summary>
/// Play a Unit event.
/// </summary> 
[System.Serializable]
[CategorizeClass("Micro/Generic")]
public class PlayEventRepetitive : BehaviorNode
{
    /// <summary>
    /// Name of the event to play.
    /// The name is associate with an event stored in the UnitEventsManager.
    /// </summary>
    public string EventName;
    /// <summary>
    /// Name of the event to play for the Repetitive Group special feat that are not selected
    /// </summary>
    public string EventNameNotSelected;

    /// <summary>
    /// Refer also to the name of the event to play.
    /// ChildName is the name of the new gameobject which cornains the components to play.
    /// </summary>
    public string ChildNameCut;

    #region OnInspector variables.
    /// <summary>
    /// Default constructor.
    /// </summary>
    public PlayEventRepetitive() { }
    /// <summary>
    /// Yeay it's orange.
    /// </summary>
    private static Color s_orangeColor = new Color(0.6f, 0.6f, 0.25f);

    /// <summary>
    /// Getter for the size of the node.
    /// </summary>
    public override Vector2 EditorSize
    {
        get { return new Vector2(310, 90f); }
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
        // The index lists read below are filled by RepetitiveIndexesRandom, which must run first
        // for this unit.
        GenericUnit unit = squad.FirstUnit as GenericUnit;

        // An empty or null event name skips that whole group, so either group can be left unset.
        if (!string.IsNullOrEmpty(EventName))
        {
            // Each child name is ChildNameCut plus the index, e.g. ChildNameCut "Gun_" and index
            // "03" give "Gun_03".
            foreach (string index in unit.RepetitiveIndexes)
            {
                UnitEventsManager.Instance.CallEvent(EventName, unit.GameObject, ChildNameCut + index, unit as GenericUnit);
            }
        }

        // Unselected indexes get their own event, so both groups are covered by one tick.
        if (!string.IsNullOrEmpty(EventNameNotSelected))
        {
            foreach (string indexNotSelected in unit.RepetitiveIndexesNotSelected)
            {
                UnitEventsManager.Instance.CallEvent(EventNameNotSelected, unit.GameObject, ChildNameCut + indexNotSelected, unit as GenericUnit);
            }
        }

        // Always succeeds; it does not wait for the events to finish.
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
        var clone = new PlayEventRepetitive()
        {
            EventName = EventName,
            EventNameNotSelected = EventNameNotSelected,
            ChildNameCut = ChildNameCut
        };
        
        return clone;
    }
}
