/*
 * Adds a SoldierJumpAnimation named bump, built from the node's Duration and Factor, to every unit
 * of every squad returned by GetSquads(0). It then succeeds in the same update.
 */
using UnityEngine;
using Micro;

public class SquadJump : BehaviorNode
{
    public float Duration;
    public float Factor;

    protected override NodeState UpdateInternal()
    {
        var squads = SoldiersManager.Instance.GetSquads(0);
        foreach(Squad squad in squads)
        {
            foreach (Unit unit in squad.Units)
            {
                // Each unit gets its own animation instance, added next to any it already has.
                unit.Animations.Add(new SoldierJumpAnimation("bump", 0.0f, Duration, Factor, Color.white));

            }
        }
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SquadJump() { Duration = Duration, Factor = Factor };
    }
}
