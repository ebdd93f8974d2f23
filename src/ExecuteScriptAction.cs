/*
 * Action node that runs a script asset. Each update adds a new ScriptBehavior to a shared static
 * GameObject, initialises it with the asset loaded from TextAssetLocation, names it, executes it,
 * and reports Success at once without waiting for the script to finish.
 */
using System;
using UnityEngine;
using Logger = DebugLogger.Logger;

[Serializable]
[CategorizeClass("Common")]
public class ExecuteScriptAction : BehaviorNode
{
    static GameObject s_go;
    public string TextAssetLocation;

    public string ScriptName;

	public ExecuteScriptAction()
	{
	}

    protected override NodeState UpdateInternal()
    {
        // The shared host object is created on first use. Later runs add further components to it
        // rather than reusing one.
        if(s_go == null)
        {
            s_go = new GameObject("ScriptExecuter");
        }

        ScriptBehavior scriptBehavior = s_go.AddComponent<ScriptBehavior>();

        ScriptAsset asset = ScriptAssetsManager.GetScript(TextAssetLocation);

        scriptBehavior.Initialize(asset, 0.2f);

        scriptBehavior.BehaviorTreeName = ScriptName;

        scriptBehavior.Execute(null);
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        ExecuteScriptAction action = new ExecuteScriptAction();
        action.TextAssetLocation = TextAssetLocation;
        action.ScriptName = ScriptName;
        return action;
    }
}
