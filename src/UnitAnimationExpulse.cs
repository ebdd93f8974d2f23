using UnityEngine;

/// <summary>
/// The recoil of a unit that throws something out: a swing that dies down by TimeEnd.
/// </summary>
public class UnitAnimationExpulse : UnitAnimationWave
{
    public UnitAnimationExpulse(string name, float timeEnd, float amplitude, float frequency, float phase = 0f, float heightRatio = 1f)
        : base(name, timeEnd, amplitude, frequency, phase, heightRatio)
    {
    }

    protected override float GetHeight()
    {
        return Mathf.Sin(Timer * m_frequency + m_phase) * (1f - Timer / TimeEnd);
    }
}
