/*
 * Action node that destroys the GameObject owning the tree being run, then reports Success so the
 * tree moves on.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using Logger = DebugLogger.Logger;

[Serializable]
[CategorizeClass("Common")]
public class DestroyOwner : BehaviorNode
{
    #region BehaviorNode implementation
    [XmlIgnore]
    public override Color Color
    {
        get { return Color.yellow; }
    }

    public override string TypeName
    {
        get { return "DestroyOwner"; }
    }
    #endregion

    protected override NodeState UpdateInternal()
    {
        BehaviorTree tree = BehaviorNode.CurrentOwner as BehaviorTree;


        GameObject owner = tree.Owner as GameObject;

        // When the owner is not a GameObject the cast yields null and nothing is destroyed, but
        // the node still succeeds. Object.Destroy takes effect at the end of the frame, not
        // immediately.
        if (owner != null)
        {
            GameObject.Destroy(owner);
        }

        return NodeState.Success;
    }

    public override void Reset()
    {

    }

    protected override BehaviorNode CopyInternal()
    {
        DestroyOwner destroyOwner = new DestroyOwner();
        return destroyOwner;
    }
}
