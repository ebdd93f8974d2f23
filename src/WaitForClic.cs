/*
 * Holds the tree in Running while gameplay is paused and succeeds one update after it is unpaused.
 * NextFrameValidation carries the state between updates.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Common")]
public class WaitForClic : BehaviorNode
{
    bool NextFrameValidation    = false;
	public WaitForClic()
	{
	}

    [XmlIgnore]
	public override Color Color
	{
		get
		{
			return Color.yellow;
		}
	}

	protected override NodeState UpdateInternal()
	{
        // Second phase: the previous update saw gameplay unpaused, so the flag is cleared and the
        // wait ends.
        if(NextFrameValidation == true)
        {
            NextFrameValidation = false;
            return NodeState.Success;
        }
        if (ClassicGameplay.Instance.GameplayPaused == false)
        {
            // The first unpaused update still returns Running, which delays Success by exactly one
            // update.
            NextFrameValidation = true;
        }
        return NodeState.Running;
	}

    protected override BehaviorNode CopyInternal()
    {
        var action = new WaitForClic();
        return action;
    }
}
