/*
 * Holds one script's loose action nodes and named root sequences; each new instance gets a fresh
 * random ScriptGuid string.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ScriptAsset
{
	public List<BehaviorNode> Actions;
	public List<RootSequence> RootSequences; 
	public string ScriptGuid = Guid.NewGuid().ToString();

    public ScriptAsset()
    {
        Actions = new List<BehaviorNode>();
        RootSequences = new List<RootSequence>();	
    }
}
