/*
 * Holds a Text string and returns Success on every update without reading it. Copies are built
 * from the same Text through the only constructor.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Common")]
public class WriteAction : BehaviorNode
{
	public WriteAction(string text)
	{
		Text = text;
	}

	public string Text
	{
		get;
		set;
	}

	protected override NodeState UpdateInternal()
	{
		return NodeState.Success;
	}

    protected override BehaviorNode CopyInternal()
    {
        var action = new WriteAction(Text);
        return action;
    }
}
