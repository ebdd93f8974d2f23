/*
 * Bobs a vehicle's model up and down on a sine wave around the local position it had on its first
 * update. Dispose puts the model back at that position. UpdateInternal always returns true, and
 * the one-argument base constructor gives no end time, so the animation runs until it is disposed.
 */
using UnityEngine;

/// <summary>
/// The engine of a vehicle shakes its model up and down as long as it lives.
/// </summary>
public class TankVibration : UnitAnimation
{
    private float m_amplitude;
    private float m_speed;
    private Transform m_visual;
    private Vector3 m_basePosition;

    public TankVibration() : this(0.05f, 1f)
    {
    }

    public TankVibration(float amplitude, float speed) : base("TankVibration")
    {
        m_amplitude = amplitude;
        m_speed = speed;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        if (m_visual == null)
        {
            m_visual = GetVisual(unit);
            // With no model yet, the animation keeps running and tries again next frame.
            if (m_visual == null)
                return true;
            m_basePosition = m_visual.localPosition;
        }

        Timer += deltaTime;
        // With the default amplitude 0.05 and speed 1, the offset swings between -0.05 and +0.05
        // with a period of 2π/60, about 0.105 s.
        m_visual.localPosition = m_basePosition + Vector3.up * (Mathf.Sin(Timer * m_speed * 60f) * m_amplitude);
        return true;
    }

    public override bool Dispose()
    {
        if (m_visual != null)
            m_visual.localPosition = m_basePosition;
        return base.Dispose();
    }
}
