/*
 * Condition node that compares a manager variable with Value within a tolerance of 0.001. A match
 * gives Success. A mismatch gives Running when IsBlocking is set, so the tree waits and retests on
 * later ticks, and Fail otherwise.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using Logger = DebugLogger.Logger;

[Serializable]
[CategorizeClass("Common")]
public class CheckVariableCondition : BehaviorNode
{
    public enum CompareType
    {
        Equal
    };

    public string Name;
    public CompareType TypeOfCompare;
    public float Value;
    public bool IsBlocking;

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get { return new Vector2(220, 120); }
    }

    public override Color Color
    {
        get { return new Color(1, 0.41f, 0); }
    }

    protected override NodeState UpdateInternal()
    {
        if (TypeOfCompare == CompareType.Equal)
        {
            // Example: variable 2.0005 against Value 2 differs by 0.0005, below 0.001, so Success.
            // A variable that was never set reads as 0.
            if(Math.Abs(AIManager.Instance.GetVariable(Name) - Value) < 0.001f)
            {
                return NodeState.Success;
            }
            else
            {
                if (IsBlocking)
                {
                    return NodeState.Running;
                }
                else
                {
                    return NodeState.Fail;
                }
            }
        }

        // Any compare type other than Equal ends here as Fail.
        return NodeState.Fail;
    }

    public override void Reset()
    {

    }

    protected override BehaviorNode CopyInternal()
    {
        CheckVariableCondition node = new CheckVariableCondition();
        node.Name = Name;
        node.Value = Value;
        node.TypeOfCompare = TypeOfCompare;
        node.IsBlocking = IsBlocking;

        return node;
    }

}
