/*
 * Cycles the owner squad's rearmost units between firing and pausing. While not paused, the last
 * NumberUnitShoot units shoot on each update. A shooter with a target starts the Duration timer,
 * and when that timer runs out a Latency pause follows in which nobody fires. Phases are tracked
 * with Time.time in the private fields, and every update returns Success.
 */
using System;
using UnityEngine;
using Soldiers;
using System.Xml.Serialization;
using AssemblyCSharp;

[System.Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadTurtleShootTarget : BehaviorNode, IInableBehavior
{
    public int NumberUnitShoot;
    public float Duration = 5.0f;
    public float Latency = 2.0f;

    /// <summary>
    /// Start times of the firing and pause phases; each one is meaningful only while its matching
    /// flag is set.
    /// </summary>
    private float m_startTimerDuration;
    private float m_startTimerLatency;
    private bool m_initTimerDuration;
    private bool m_initTimerLatency;

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(200, 80);
        }
    }

    protected override NodeState UpdateInternal()
    {
        var squad = CurrentOwner as Squad;
        // Pause phase: nothing fires until Latency seconds have passed since the pause began, then
        // the flag clears and the next update fires again.
        if (m_initTimerLatency)
        {
            var currentTime = Time.time;
            var delta = currentTime - m_startTimerLatency;

            bool isTimeUp = delta >= Latency;
            m_initTimerLatency = !isTimeUp;
            
        }
        else
        {
            var currentTime = Time.time;
            var delta = currentTime - m_startTimerDuration;
            bool isTimeUp = delta >= Duration;
            // The duration flag guards the switch because the start time is stale, or still zero,
            // before any target has been seen.
            if (isTimeUp && m_initTimerDuration)
            {
                m_initTimerDuration = false;
                m_startTimerLatency = Time.time;
                m_initTimerLatency = true;
            }
            else
            {
                //for every soldier
                for (int i = squad.Units.Count - 1; i >= 0; --i)
                {
                    // Only the last NumberUnitShoot indices fire. With 10 units and
                    // NumberUnitShoot 3, units 9, 8 and 7 shoot; a value at or above the count
                    // makes every unit shoot.
                    if (i >= squad.Units.Count - NumberUnitShoot)
                    {
                        squad.Units[i].Shoot();
                        if (squad.Units[i].Target != null)
                        {
                            if (!m_initTimerDuration)
                            {
                                m_initTimerDuration = true;
                                m_startTimerDuration = Time.time;
                            }
                        }
                        else
                        {
                            // A shooter without a target clears the firing timer, and a later
                            // shooter with one restarts it. So Duration runs out only once every
                            // shooter has kept a target since the last start.
                            m_initTimerLatency = false;
                            m_initTimerDuration = false;
                        }
                    }
                }
            }
        }
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SquadTurtleShootTarget() { NumberUnitShoot = NumberUnitShoot, Duration = Duration, Latency = Latency};
    }
}
