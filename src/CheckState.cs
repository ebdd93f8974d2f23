/*
 * Condition node that compares the State string of the owning squad's first unit with StateName
 * and succeeds when the result of that comparison matches StateIsEqual.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class CheckState : BehaviorNode
{
    public string StateName;
    public bool StateIsEqual = true;

    public CheckState()
    {
    }

    private static Color s_color = new Color(0.0f, 0.5f, 0.0f);
    public override Color Color
    {
        get
        {
            return s_color;
        }
    }

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(310, 60);
        }
    }

    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        Unit unit = squad.FirstUnit;

        // The static string.Equals is ordinal and accepts nulls: two nulls count as equal, one
        // null as different. With StateIsEqual false the node succeeds for any other state.
        if (string.Equals(unit.State, StateName) == StateIsEqual)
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
        return new CheckState(){ StateName = StateName, StateIsEqual = StateIsEqual };
    }
}
