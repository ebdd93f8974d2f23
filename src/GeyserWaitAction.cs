/*
 * A behaviour-tree wait whose length shrinks as the global geyser burst rate grows; on its first
 * wait only, it may be stretched by a random amount so that geysers fall out of step.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class GeyserWaitAction : BehaviorNode
{
    public float TimeToWait;
    private bool m_initialized;
    private bool m_firstWaitDone;
    private float m_timeToEnd;

    protected override NodeState UpdateInternal()
    {
        if (!m_initialized)
        {
            m_initialized = true;
            // A burst rate of 0.25 with TimeToWait 4 gives a 3 s wait; a rate of 1 gives no wait
            // at all.
            float wait = TimeToWait * (1 - GlobalsVariables.GeyserBurstRate);
            if (!m_firstWaitDone && GlobalsVariables.GeyserAsyncBurst)
            {
                // Adds between 0 and the computed wait, so the first wait can be up to twice as
                // long.
                wait += UnityEngine.Random.Range(0f, wait);
            }
            m_firstWaitDone = true;
            m_timeToEnd = Time.time + wait;
        }

        if (Time.time >= m_timeToEnd)
        {
            return NodeState.Success;
        }
        return NodeState.Running;
    }

    public override void Reset()
    {
        // Only m_initialized is cleared, so the random extra is never applied again after the
        // first run.
        m_initialized = false;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new GeyserWaitAction() { TimeToWait = TimeToWait };
    }
}
