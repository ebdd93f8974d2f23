/*
 * Waits like a fixed timer, shortened by the global cannon fire-rate bonus taken as a percentage.
 * The end time is set once per run and cleared by Reset, and the node returns Running until that
 * time, then Success.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro")]
public class WaitCanonShootAction : BehaviorNode
{
	public float TimeToWait;
	private bool m_initialized;
	private float m_timeToEnd;

	public WaitCanonShootAction()
	{

	}

	public WaitCanonShootAction(float timeToWait)
	{
		TimeToWait = timeToWait;
	}

    [XmlIgnore]
	public override Color Color
	{
		get
		{
			return Color.yellow;
		}
	}
	public override string TypeName
	{
		get
		{
			// Shares the title text used by WaitAction, so the two types look alike in the editor.
			return "Wait Action " + TimeToWait;
		}
	}
	protected override NodeState UpdateInternal()
	{
		if (m_initialized == false)
		{
			m_initialized = true;
		    // Example: TimeToWait 4 with a bonus of 25 gives 4 × 0.75 = 3 seconds; a bonus of 100
		    // or more makes it end at once.
		    m_timeToEnd = Time.time + TimeToWait * (1f - GlobalsVariables.CanonShootRateBonus / 100f);
		}
		if (Time.time >= m_timeToEnd)
			return NodeState.Success;
		return NodeState.Running;
	}

	public override void Reset()
	{
		m_initialized = false;
	}

    protected override BehaviorNode CopyInternal()
    {
        var action = new WaitCanonShootAction(TimeToWait);
        return action;
    }
}
