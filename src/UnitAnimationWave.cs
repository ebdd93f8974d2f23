/*
 * Lifts a unit's drawing each frame by GetHeight times the amplitude and the height ratio, until
 * TimeEnd. It goes through ApplyOffset, so it stacks with other offset animations. Subclasses
 * change only GetHeight.
 */
using UnityEngine;

/// <summary>
/// Hops the drawing of the unit: |sin| of the time, until TimeEnd.
/// </summary>
public class UnitAnimationWave : UnitAnimation
{
    protected float m_amplitude;
    protected float m_frequency;
    protected float m_phase;
    protected float m_heightRatio;

    public UnitAnimationWave(string name, float timeEnd, float amplitude, float frequency, float phase = 0f, float heightRatio = 1f)
        : base(name, timeEnd)
    {
        m_amplitude = amplitude;
        m_frequency = frequency;
        m_phase = phase;
        m_heightRatio = heightRatio;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        Timer += deltaTime;
        if (Timer >= TimeEnd)
            return false;

        ApplyOffset(unit, Vector3.up * (GetHeight() * m_amplitude * m_heightRatio));
        return true;
    }

    protected virtual float GetHeight()
    {
        // The absolute value keeps every hop above the ground: with frequency 10, one hop lasts
        // π/10, about 0.31 s.
        return Mathf.Abs(Mathf.Sin(Timer * m_frequency + m_phase));
    }
}
