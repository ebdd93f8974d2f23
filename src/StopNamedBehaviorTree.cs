/*
 * Stops another behavior tree, found by name through AIManager, and then returns Success. The name
 * is fixed at construction and passed on to copies.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Common")]
public class StopNamedBehaviorTree : BehaviorNode
{
    private readonly string m_behaviorTreeName;

    public StopNamedBehaviorTree(string behaviorTreeName)
    {
        m_behaviorTreeName = behaviorTreeName;
    }

    protected override NodeState UpdateInternal()
    {    
        // The false argument is passed through to AIManager as is.
        AIManager.Instance.StopBehaviorTree(m_behaviorTreeName, false);
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        var action = new StopNamedBehaviorTree(m_behaviorTreeName);

        return action;
    }
}
