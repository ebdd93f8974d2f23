/*
 * Gives squads an AI script or removes their AI. Target squads come from the tree's output objects
 * for this node. When there are none, they come from the owner if ApplyOnOwner is set. If that
 * still yields none, GetSquads(0) supplies them. A non-empty AIScript is attached with Frequency
 * through AddAI; an empty one stops and clears each squad's AITree.
 */
using System;
using UnityEngine;
using Soldiers;
using AssemblyCSharp;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadSetAIAction : BehaviorNode, IInableBehavior
{
    public string AIScript;
    public bool ApplyOnOwner = false;
    /// <summary>
    /// Passed to AddAI with the script and not used when AIScript is empty.
    /// </summary>
    public float Frequency = 0.2f;

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(250, 80);
        }
    }

    protected override NodeState UpdateInternal()
    {
        var squads = new List<Squad>();
        // Non-Squad entries are skipped. ApplyOnOwner is consulted only when this list is null,
        // not when it is merely empty.
        List<object> objects = BehaviorTree.CurrentTree.GetOutObject(Guid);
        if (objects != null)
        {
            foreach (object o in objects)
            {
                if (o is Squad)
                {
                    squads.Add((Squad)o);
                }
            }
        }
        else if (ApplyOnOwner)
        {
            Squad squad = CurrentOwner as Squad;
            if (squad != null)
            {
                squads.Add(squad);
            }

        }

        // Example: an output list holding only non-Squad objects leaves squads empty, so
        // GetSquads(0) supplies the targets.
        if (squads.Count == 0)
        {
            squads = SoldiersManager.Instance.GetSquads(0);
        }

        if (squads != null && squads.Count > 0)
        {
            foreach (Squad squad in squads)
            {
                if (String.IsNullOrEmpty(AIScript))
                {
                    // Squads without an AITree are left untouched.
                    if (squad.AITree != null)
                    {
                        squad.AITree.Stop();
                        squad.AITree = null;
                    }
                }
                else
                {
                    squad.AddAI(AIScript, Frequency);
                }
            }
        }
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SquadSetAIAction() { AIScript = AIScript, ApplyOnOwner = ApplyOnOwner, Frequency = Frequency};
    }
}
