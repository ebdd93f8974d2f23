/*
 * Each update copies ShootParameter to the owner's first unit and calls InitWarning on it as a
 * Canon, then stays Running until the gameplay's first move is done. The cast throws when the
 * first unit is not a Canon, and InitWarning is repeated on every waiting update.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadInitWarning : BehaviorNode
{
    public int ShootParameter;
    public SquadInitWarning() { }

    protected override NodeState UpdateInternal()
    {
        Squad squad = BehaviorNode.CurrentOwner as Squad;
        squad.FirstUnit.ShootParameter = ShootParameter;

        Canon canon = (Canon)squad.FirstUnit;
        canon.InitWarning();
        bool firstMoveDone = ClassicGameplay.Instance.FirstMoveDone;

        return firstMoveDone ? NodeState.Success : NodeState.Running;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        var copy = new SquadInitWarning() { ShootParameter = ShootParameter };
        return copy;
    }
}
