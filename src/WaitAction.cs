/*
 * Waits a fixed number of seconds of game time. The end time is set on the first update after
 * creation or Reset, and the node returns Running until Time.time reaches it, then Success.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Common")]
public class WaitAction : BehaviorNode
{
	public float TimeToWait;
	private bool m_initialized;
	private float m_timeToEnd;

	public WaitAction()
	{

	}

	public WaitAction(float timeToWait)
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
			// Shows the duration in the node title, for example "Wait Action 2".
			return "Wait Action " + TimeToWait;
		}
	}
	protected override NodeState UpdateInternal()
	{
		if (m_initialized == false)
		{
			m_initialized = true;
			// Based on Time.time, so the wait follows Time.timeScale; TimeToWait 0 or less
			// succeeds on this same update.
			m_timeToEnd = Time.time + TimeToWait;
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
        var action = new WaitAction(TimeToWait);
        return action;
    }
}
