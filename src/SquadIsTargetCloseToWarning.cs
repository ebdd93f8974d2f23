/*
 * Succeeds when the target of the owner's first unit lies within 10 units of that unit's warning
 * object, read through it as a Turret; it needs a non-null target and a Turret first unit, since
 * either missing makes the check throw.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadIsTargetCloseToWarning : BehaviorNode
{
    public SquadIsTargetCloseToWarning() {}

    protected override NodeState UpdateInternal()
    {
        Squad squad = BehaviorNode.CurrentOwner as Squad;
        Turret canon = squad.FirstUnit as Turret;

        bool isClose = Vector3.Distance(squad.FirstUnit.Target.Position, canon.WarningObject.transform.position) < 10;

        return isClose ? NodeState.Success : NodeState.Fail;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        SquadIsTargetCloseToWarning closeToWarning = new SquadIsTargetCloseToWarning();
        return closeToWarning;
    }
}
