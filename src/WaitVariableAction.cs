/*
 * Holds the tree in Running until a shared AIManager variable matches Value, and then returns
 * Success. The comparison runs on every update with no cached state, so the wait ends on the first
 * update where the variable matches.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Common")]
public class WaitVariableAction : BehaviorNode
{
	[XmlType("WaitVariableCompareType")]
	public enum CompareType
	{
		Equal,
	}
	public string Name;

	public CompareType TypeOfCompare;

	public float Value;

	/// <summary>
	/// Readonly and set only by the three-argument constructor; the parameterless constructor
	/// leaves it at Equal, the first enum value.
	/// </summary>
	private readonly CompareType m_compareType;

	public WaitVariableAction()
	{
		
	}
	public WaitVariableAction(string name, float value, CompareType compareType)
	{
		Name = name;
		Value = value;
		m_compareType = compareType;
	}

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
		// UpdateInternal switches on m_compareType, not on TypeOfCompare.
		switch (m_compareType)
		{
			case CompareType.Equal:
				// Uses a 0.0001 tolerance, so a stored 0.99995 counts as equal to a Value of 1.
				if (Math.Abs(AIManager.Instance.GetVariable(Name) - Value) < 0.0001f)
					return NodeState.Success;
				return NodeState.Running;
		}
		// Reached only for a compare type that has no case above.
		return NodeState.Fail;
	}

	public override void Reset()
	{
		
	}

    protected override BehaviorNode CopyInternal()
    {
        var action = new WaitVariableAction(Name, Value, m_compareType);
        return action;
    }
}
