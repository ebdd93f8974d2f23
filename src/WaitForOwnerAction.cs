/*
 * Behavior node that pauses the tree's IScriptOwner and then succeeds once the owner's Resume flag
 * is set.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
[CategorizeClass("Unused")]
public class WaitForOwnerAction : BehaviorNode
{
    public WaitForOwnerAction()
    {
    }

    protected override NodeState UpdateInternal()
    {
        var owner = BehaviorTree.CurrentTree.Owner as IScriptOwner;

        // On the first pass it sets Paused and Enabled on the owner and returns Running. Later
        // passes skip this and only poll Resume.
        if (!owner.Paused)
        {
            owner.Paused = true;
            owner.Enabled = true;
            return NodeState.Running;
        }

        // Neither flag is cleared here, so a later run succeeds at once while Resume is still set.
        if (!owner.Resume)
        {
            return NodeState.Running;
        }

        return NodeState.Success;
    }

    public override void Reset()
    {
    }
    
    protected override BehaviorNode CopyInternal()
    {
        var node = new WaitForOwnerAction();

        return node;
    }
}
