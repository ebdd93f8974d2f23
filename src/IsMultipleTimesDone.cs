/*
 * Condition node that succeeds when the variable VariableName is greater than its companion
 * variable named VariableName + "Count". For example, "Jump" = 3 and "JumpCount" = 2 gives
 * Success, and equal values give Fail.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using Logger = DebugLogger.Logger;

[Serializable]
[CategorizeClass("Common")]
public class IsMultipleTimesDone : BehaviorNode
{
    public string VariableName;
    int m_randomTimes;

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get { return new Vector2(220, 90); }
    }

    public override Color Color
    {
        get { return new Color(1, 0.41f, 0); }
    }

    protected override NodeState UpdateInternal()
    {
        // Only the base name is checked here. The companion "Count" entry must also exist, because
        // the dictionary indexer throws KeyNotFoundException for a missing key.
        if (!AIManager.Instance.Variables.ContainsKey(VariableName))
            return NodeState.Fail;

        if (AIManager.Instance.Variables[VariableName] > AIManager.Instance.Variables[VariableName + "Count"])
            return NodeState.Success;
        else
            return NodeState.Fail;
    }

    protected override BehaviorNode CopyInternal()
    {
        IsMultipleTimesDone node = new IsMultipleTimesDone();
        node.VariableName = VariableName;

        return node;
    }

}
