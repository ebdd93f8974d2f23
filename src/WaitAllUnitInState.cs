/*
 * Behavior node for a squad owner that waits until every unit of the squad reports StateToWait as
 * its current state.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Common")]
public class WaitAllUnitInState : BehaviorNode
{
    public string StateToWait;
    private bool m_initialized;

    public WaitAllUnitInState()
    {
    }

    public WaitAllUnitInState(string stateToWait)
    {
        StateToWait = stateToWait;
    }

    [System.Xml.Serialization.XmlIgnore]
    public override Color Color
    {
        get { return Color.yellow; }
    }

    protected override NodeState UpdateInternal()
    {
        var squad = CurrentOwner as Squad;

        foreach (var unit in squad.Units)
        {
            // A single unit in another state keeps the node Running. An empty squad succeeds at
            // once.
            if (!unit.GetCurrentState().Equals(StateToWait))
            {
                return NodeState.Running;
            }
        }

        return NodeState.Success;
    }

    /// <summary>
    /// The copy keeps the awaited state name, so the duplicated node waits on the same state.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        return new WaitAllUnitInState(StateToWait);
    }
}
