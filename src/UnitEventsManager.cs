/*
 * Plays named UnitEvent definitions on a unit's transform or on one of its named descendants.
 * CallEvent records the target's local position, rotation and scale. Each frame, Update sets them
 * to those bases plus the event's amounts scaled by its curve. A non-looping run ends by restoring
 * the bases, while a looping run wraps its timer until CallStopEvent stops it. Starting or
 * stopping an event first restores and removes any earlier run of that name on that target, so at
 * most one such run exists. Instance is the last awakened manager and is cleared when that manager
 * is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the unit events of the battle and plays them on the children of the units (behaviour tree nodes PlayEvent, StopEvent, CheckEvent...).
/// </summary>
public class UnitEventsManager : MonoBehaviour
{
    public static UnitEventsManager Instance;

    public List<UnitEvent> Events = new List<UnitEvent>();

    private class RunningEvent
    {
        public UnitEvent Event;
        public Transform Target;
        public Vector3 BasePosition;
        public Quaternion BaseRotation;
        public Vector3 BaseScale;
        public float Timer;
    }

    private readonly List<RunningEvent> m_running = new List<RunningEvent>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public UnitEvent CallEvent(string eventName, GameObject owner, string childName, GenericUnit unit)
    {
        UnitEvent unitEvent = Events.Find(e => e.Name == eventName);
        if (unitEvent == null)
        {
            Debug.LogWarning("Unknown unit event " + eventName);
            return null;
        }

        Transform target = GetTarget(owner, childName);
        // With no owner or no matching child, nothing runs and no sound plays, yet the definition
        // is still returned.
        if (target == null)
            return unitEvent;

        // Restoring an earlier run first means the new bases are taken from the untouched pose,
        // not from a mid-animation one.
        Stop(eventName, target);
        RunningEvent running = new RunningEvent();
        running.Event = unitEvent;
        running.Target = target;
        running.BasePosition = target.localPosition;
        running.BaseRotation = target.localRotation;
        running.BaseScale = target.localScale;
        m_running.Add(running);

        if (!string.IsNullOrEmpty(unitEvent.SoundName))
        {
            AudioController.Play(unitEvent.SoundName);
            // Each looping sound name is recorded once on the unit.
            if (unitEvent.Loop && unit != null && !unit.LoopingSounds.Contains(unitEvent.SoundName))
                unit.LoopingSounds.Add(unitEvent.SoundName);
        }

        return unitEvent;
    }

    public UnitEvent CallStopEvent(string eventName, GameObject owner, string childName, GenericUnit unit)
    {
        Transform target = GetTarget(owner, childName);
        if (target != null)
            Stop(eventName, target);

        UnitEvent unitEvent = Events.Find(e => e.Name == eventName);
        // Only a looping sound is stopped; a one-shot sound finishes on its own.
        if (unitEvent != null && !string.IsNullOrEmpty(unitEvent.SoundName) && unitEvent.Loop)
        {
            AudioController.Stop(unitEvent.SoundName);
            if (unit != null)
                unit.LoopingSounds.Remove(unitEvent.SoundName);
        }
        return unitEvent;
    }

    public bool CheckRunningEvent(string eventName, GameObject owner, string childName)
    {
        Transform target = GetTarget(owner, childName);
        return m_running.Exists(r => r.Event.Name == eventName && r.Target == target);
    }

    void Update()
    {
        // Walking backwards lets RemoveAt drop runs without skipping the next one.
        for (int i = m_running.Count - 1; i >= 0; i--)
        {
            RunningEvent running = m_running[i];
            // A run whose target was destroyed is dropped without restoring anything.
            if (running.Target == null)
            {
                m_running.RemoveAt(i);
                continue;
            }

            running.Timer += Time.deltaTime;
            if (running.Timer >= running.Event.Duration)
            {
                if (!running.Event.Loop)
                {
                    Restore(running);
                    m_running.RemoveAt(i);
                    continue;
                }
                // The overshoot is kept: with Duration 1, a timer of 1.3 becomes 0.3.
                running.Timer %= running.Event.Duration;
            }

            // With no curve, the full amounts hold for the whole run. Example: Position (0,1,0)
            // with a curve value of 0.5 puts the target at base + (0,0.5,0).
            float value = running.Event.Curve != null ? running.Event.Curve.Evaluate(running.Timer / running.Event.Duration) : 1f;
            running.Target.localPosition = running.BasePosition + running.Event.Position * value;
            running.Target.localRotation = running.BaseRotation * Quaternion.Euler(running.Event.Rotation * value);
            // Scale is added, not multiplied: a base of (1,1,1) with Scale (0.5,0,0) at value 1
            // gives (1.5,1,1).
            running.Target.localScale = running.BaseScale + running.Event.Scale * value;
        }
    }

    private static Transform GetTarget(GameObject owner, string childName)
    {
        if (owner == null)
            return null;
        // An empty child name targets the owner itself.
        if (string.IsNullOrEmpty(childName))
            return owner.transform;
        return GenericTool.FindInChildren(owner.transform, childName);
    }

    private void Stop(string eventName, Transform target)
    {
        for (int i = m_running.Count - 1; i >= 0; i--)
        {
            if (m_running[i].Event.Name == eventName && m_running[i].Target == target)
            {
                Restore(m_running[i]);
                m_running.RemoveAt(i);
            }
        }
    }

    private static void Restore(RunningEvent running)
    {
        running.Target.localPosition = running.BasePosition;
        running.Target.localRotation = running.BaseRotation;
        running.Target.localScale = running.BaseScale;
    }
}
