/*
 * Condition node that measures the signed angle between the owning unit's forward axis and the
 * direction from its squad's center of mass to the first unit of squad 0, succeeding when the
 * absolute angle is above AngleLimit (Superior) or below it. It borrows the unit's destination to
 * compute that direction and puts the old one back before testing.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class CheckTargetOrientation : BehaviorNode
{
    public float AngleLimit = 90f;
    public bool Superior = true;

    public CheckTargetOrientation()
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
        GenericUnit unit = squad.FirstUnit as GenericUnit;

        Vector3 orientationTarget = unit.GameObject.transform.forward;
        // With no squad 0 or no first unit in it there is no target, so the check fails.
        if (SoldiersManager.Instance.GetSquad(0) == null || SoldiersManager.Instance.GetSquad(0).FirstUnit == null)
        {
            return NodeState.Fail;
        }

        var currentTarget = SoldiersManager.Instance.GetSquad(0).FirstUnit.Position;
        var oldTargetSaved = unit.Destination;
        // The target goes through SetDestination and is read back from Destination, so the angle
        // uses whatever SetDestination stores; the old Destination is restored right after by
        // direct assignment.
        unit.SetDestination(ref currentTarget);

        Vector3 targetCheck = unit.Destination - squad.CenterOfMass;
        float result = GenericTool.AngleSigned(targetCheck, orientationTarget, Vector3.up);

        unit.Destination = oldTargetSaved;

        // With AngleLimit 90: a target behind the unit at 150 degrees succeeds in Superior mode,
        // one ahead at 30 succeeds in the other mode, and exactly 90 fails both.
        if (Superior)
        {
            if(Mathf.Abs(result) > AngleLimit)
                return NodeState.Success;
        }
        else
        {
            if (Mathf.Abs(result) < AngleLimit)
                return NodeState.Success;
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
        return new CheckTargetOrientation(){ AngleLimit = AngleLimit, Superior = Superior };
    }
}
