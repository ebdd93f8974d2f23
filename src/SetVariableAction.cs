/*
 * Writes a float into the shared AIManager variable table, either replacing the value under Name
 * or adding Value to the current one. The node always returns Success, and a copy carries Name,
 * Value and Type.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Common")]
public class SetVariableAction : BehaviorNode
{
	public enum SetVariableType
	{
		Set,
		Add,
	}
	public string Name;

	public SetVariableType Type;

	public float Value;

	[XmlIgnore]
	public override Vector2 EditorSize
	{
		get
		{
			return new Vector2(220, 90);
		}
	}

	public override Color Color
	{
		get
		{
			return new Color(1f, 0.41f, 0f);
		}
	}


	protected override NodeState UpdateInternal()
	{
		if (Type == SetVariableType.Set)
		{
			AIManager.Instance.Variables[Name] = Value;
		}
		else if (Type == SetVariableType.Add)
		{
			// Add reads the current value through GetVariable and stores the sum, so Value 2 on a
			// stored 3 leaves 5.
			var valueV = AIManager.Instance.GetVariable(Name) + Value;
			AIManager.Instance.Variables[Name] = valueV;
		}
        return NodeState.Success;
	}

	/// <summary>
	/// Left empty because the node holds no per-run state to clear.
	/// </summary>
	public override void Reset()
	{
		
	}

    protected override BehaviorNode CopyInternal()
    {
        var action = new SetVariableAction
        {
            Name = Name,
            Value = Value,
            Type = Type
        };
        return action;
    }
}
