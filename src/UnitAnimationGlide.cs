using UnityEngine;

/// <summary>
/// The hover of the gliding skins: the drawing floats above the ground on a sine.
/// </summary>
public class UnitAnimationGlide : UnitAnimation
{
    private float m_amplitude;
    private float m_frequency;
    private float m_phase;

    public UnitAnimationGlide(string name, float timeEnd, float amplitude, float frequency, float phase) : base(name, timeEnd)
    {
        m_amplitude = amplitude;
        m_frequency = frequency;
        m_phase = phase;
    }

    public void ChangeParameter(float frequency, float amplitude)
    {
        m_frequency = frequency;
        m_amplitude = amplitude;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        Timer += deltaTime;
        if (Timer >= TimeEnd)
            return false;

        ApplyOffset(unit, Vector3.up * (m_amplitude * (1f + Mathf.Sin(Timer * m_frequency + m_phase))));
        return true;
    }
}
