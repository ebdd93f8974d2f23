/*
 * Action node that stops the named tree through AIManager with FullStop. This removes it from both
 * the running and the stored sets, so it cannot be played again unless it is re-added. The node
 * always reports Success.
 */
using System;
using Logger = DebugLogger.Logger;

[Serializable]
[CategorizeClass("Common")]
public class KillScriptAction : BehaviorNode
{
    public string ScriptName;

	public KillScriptAction()
	{
	}

    protected override NodeState UpdateInternal()
    {
        AIManager.Instance.StopBehaviorTree(ScriptName, true);
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        KillScriptAction action = new KillScriptAction();
        action.ScriptName = ScriptName;
        return action;
    }
}
