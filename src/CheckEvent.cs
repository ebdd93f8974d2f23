/*
 * Condition node that asks UnitEventsManager whether EventName is running on the GameObject of the
 * owning squad's first unit, scoped by ChildName, and succeeds when that answer equals Running.
 * Setting Running to false turns it into a check that the event is not running.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class CheckEvent : BehaviorNode
{
    public string EventName;
    public string ChildName;
    public bool Running;

    public CheckEvent()
    {
    }

    public CheckEvent(string eventName, string childName, bool running)
    {
        EventName = eventName;
        ChildName = childName;
        Running = running;
    }

    private static Color s_orangeColor = new Color(1, 0.6f, 0.25f);

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(310, 95);
        }
    }

    public override Color Color
    {
        get
        {
            // Moves the orange 30% of the way to red: green 0.6 becomes 0.42 and blue 0.25 becomes
            // 0.175, red stays 1.
            return Color.Lerp(s_orangeColor, Color.red, 0.3f);
        }
    }

    /// <summary>
    /// Runs the check outside the tree's own update and discards the resulting state.
    /// </summary>
    public void UpdateSelf()
    {
        UpdateInternal();
    }

    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        Unit unit = squad.FirstUnit;

        if (UnitEventsManager.Instance.CheckRunningEvent(EventName, unit.GameObject, ChildName) == Running)
        {
            return NodeState.Success;
        }
        else
        {
            return NodeState.Fail;
        }
    }

    #region implemented abstract members of BehaviorNode

    public override void Reset()
    {
    }

    #endregion

    protected override BehaviorNode CopyInternal()
    {
        var copy = new CheckEvent(EventName, ChildName, Running);

        return copy;
    }
}
