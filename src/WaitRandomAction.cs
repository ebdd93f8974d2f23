/*
 * Waits a base time plus a random extra time, both in seconds of game time. The total is drawn
 * once per run, when the first update after creation or Reset sets the end time.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Common")]
public class WaitRandomAction : BehaviorNode
{
	public float TimeToWait;
	public float RangeRandom;
	private bool m_initialized;
	private float m_timeToEnd;

	public WaitRandomAction()
	{
		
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
			// Only the base time appears in the title; the random range is not shown.
			return "WaitRandomAction " + TimeToWait;
		}
	}

	protected override NodeState UpdateInternal()
	{
		if (m_initialized == false)
		{
			m_initialized = true;
			// Random.Range with float bounds includes both ends, so TimeToWait 2 and RangeRandom 3
			// end between 2 and 5 seconds later.
			m_timeToEnd = Time.time + TimeToWait + UnityEngine.Random.Range(0, RangeRandom);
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
        var action = new WaitRandomAction
        {
            TimeToWait = this.TimeToWait,
            RangeRandom = this.RangeRandom
        };
        return action;
    }
}
