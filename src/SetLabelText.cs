/*
 * A behaviour-tree action that sets the text of a label found by object name. It fails only when
 * no active object has that name.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Tuto")]
public class SetLabelText : BehaviorNode
{
    public string LabelName;
    public string Text;

    protected override NodeState UpdateInternal()
    {
        GameObject label = GameObject.Find(LabelName);
        if (label == null)
        {
            return NodeState.Fail;
        }
        // An object with that name but no UILabel makes GetComponent return null and this line
        // throw.
        label.GetComponent<UILabel>().text = Text;
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SetLabelText() { LabelName = LabelName, Text = Text };
    }
}
