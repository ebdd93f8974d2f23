/*
 * Behaviour node that swaps the AI of squads. Its out objects, or its owner alone when there are
 * none, have any running tree stopped and cleared, then get the Script AI added. It returns
 * Success even when nothing matched.
 */
using System;
using System.Collections.Generic;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class CrazySquadAction : BehaviorNode, IInableBehavior
{
    public string Script = "Crazy";

    protected override NodeState UpdateInternal()
    {
        List<object> objects = BehaviorTree.CurrentTree.GetOutObject(Guid);
        List<object> squads = objects ?? new List<object>() { CurrentOwner };

        foreach (object o in squads)
        {
            // Objects that are not squads are skipped.
            Squad squad = o as Squad;
            if (squad == null)
            {
                continue;
            }

            if (squad.AITree != null)
            {
                squad.AITree.Stop();
                squad.AITree = null;
            }
            squad.AddAI(Script);
        }

        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new CrazySquadAction() { Script = Script };
    }
}
