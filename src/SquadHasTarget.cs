/*
 * Succeeds when the owner squad's first unit has a target and fails otherwise; if that unit is a
 * Turret, its looping-sound flag is set to the same result on every check, so the sound follows
 * target gain and loss.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadHasTarget : BehaviorNode
{
    public SquadHasTarget()
    {
    }

    protected override NodeState UpdateInternal()
    {
        Squad squad = BehaviorNode.CurrentOwner as Squad;

        bool hasTarget = squad.FirstUnit.Target != null;

        if (squad.FirstUnit is Turret)
        {
            (squad.FirstUnit as Turret).PlayingLoopingSound = hasTarget;
        }

        return hasTarget ? NodeState.Success : NodeState.Fail;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        SquadHasTarget squadHasTarget = new SquadHasTarget();

        return squadHasTarget;
    }
}
