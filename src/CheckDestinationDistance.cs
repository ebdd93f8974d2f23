/*
 * Condition node that compares the squared distance from the owning squad's first unit to its
 * WantedDestination with SqrDistance, succeeding when it is larger (Superior) or smaller (not
 * Superior).
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class CheckDestinationDistance : BehaviorNode
{
    /// <summary>
    /// Squared threshold: the default 100 stands for a distance of 10. Equality fails in both
    /// modes, so a unit exactly 10 away fails whichever way Superior is set.
    /// </summary>
    public float SqrDistance = 100;
    public bool Superior = true;

    public CheckDestinationDistance()
    {
    }

    private static Color s_color = new Color(0.0f, 0.5f, 0.6f);
    public override Color Color
    {
        get
        {
            return s_color;
        }
    }

    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        // The first unit must be a GenericUnit; the cast result is used without a null check.
        GenericUnit unit = squad.FirstUnit as GenericUnit;
        if (Superior)
        {
            if ((unit.WantedDestination - unit.Position).sqrMagnitude > SqrDistance)
            {
                return NodeState.Success;
            }
        }
        else
        {
            float dist = (unit.WantedDestination - unit.Position).sqrMagnitude;
            if (dist < SqrDistance)
            {
                return NodeState.Success;
            }
        }

        return NodeState.Fail;
    }

    #region implemented abstract members of BehaviorNode

    public override void Reset()
    {
    }

    #endregion

    protected override BehaviorNode CopyInternal()
    {
        return new CheckDestinationDistance(){ SqrDistance = SqrDistance, Superior = Superior };
    }
}
