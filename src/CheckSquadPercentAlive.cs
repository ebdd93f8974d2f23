/*
 * Runs the same test as WaitSquadPercentAlive but answers at once: any result other than success
 * becomes a failure.
 */
using System;

[Serializable]
[CategorizeClass("Micro")]
public class CheckSquadPercentAlive : WaitSquadPercentAlive
{
    protected override NodeState UpdateInternal()
    {
        return base.UpdateInternal() == NodeState.Success ? NodeState.Success : NodeState.Fail;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new CheckSquadPercentAlive() { Percent = Percent, CheckOnLifePoint = CheckOnLifePoint, ApplyOnOwner = ApplyOnOwner };
    }
}
