/*
 * A behaviour-tree action that makes its owner explode. UpdateInternal runs Execute on the root
 * owner and always succeeds. Execute scales the area and the delay by the global mine factors, or
 * by the owner's MineFieldBehavior factors when that mine forces a burst area, and passes them to
 * Shell.ShellExplosion.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class BurstAction : BehaviorNode
{
    public int Damage;
    public float Area;
    public float BurstDelay;
    public bool DestroyAfterBurst;
    public bool Ground;

    public BurstAction()
    {
    }

    public BurstAction(int damage, float area, bool destroyAfterBurst, bool ground)
    {
        Damage = damage;
        Area = area;
        DestroyAfterBurst = destroyAfterBurst;
        Ground = ground;
    }

    protected override NodeState UpdateInternal()
    {
        Execute(GetRootOwner() as MonoBehaviour);
        return NodeState.Success;
    }

    public void Execute(MonoBehaviour behavior)
    {
        // For example, Area 2 with a global multiplier of 1.5 gives a burst area of 3.
        float area = Area * GlobalsVariables.MineBurstAreaMultiplicator;
        float delay = BurstDelay * GlobalsVariables.MineBurstDelay;

        MineFieldBehavior mine = behavior.GetComponent<MineFieldBehavior>();
        if (mine != null && mine.ForceBurstArea.HasValue)
        {
            area = Area * mine.ForceBurstArea.Value;
            // ForceBurstTimer.Value is read whenever ForceBurstArea has a value, so a mine that
            // forces the area must also set the timer.
            delay = BurstDelay * mine.ForceBurstTimer.Value;
        }

        Shell.ShellExplosion(behavior, Damage, area, delay, DestroyAfterBurst, "TankExplosion", Ground);
    }

    protected override BehaviorNode CopyInternal()
    {
        // BurstDelay isn't a constructor argument, so it is set separately; without it the copy
        // would burst with no delay.
        return new BurstAction(Damage, Area, DestroyAfterBurst, Ground) { BurstDelay = BurstDelay };
    }
}
