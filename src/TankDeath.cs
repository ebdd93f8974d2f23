/*
 * On the first update it caches the unit's visual with its local position and scale. Each update
 * then sinks the visual by progress, up to one unit, cuts its height by up to half and sets its
 * meshes to a negative colour, ending when progress reaches 1.
 */
using UnityEngine;

/// <summary>
/// A destroyed vehicle: its model darkens, flattens and sinks; the unit leaves its squad once it is over.
/// </summary>
public class TankDeath : UnitAnimation
{
    private Transform m_visual;
    private Vector3 m_basePosition;
    private Vector3 m_baseScale;

    /// <summary>
    /// Default duration of one second; derived classes pass their own through the protected
    /// constructor.
    /// </summary>
    public TankDeath() : this(1f)
    {
    }

    protected TankDeath(float duration) : base("TankDeath", duration)
    {
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        if (m_visual == null)
        {
            m_visual = GetVisual(unit);
            // Without a visual the animation ends at once.
            if (m_visual == null)
                return false;
            m_basePosition = m_visual.localPosition;
            m_baseScale = m_visual.localScale;
        }

        Timer += deltaTime;
        float progress = Mathf.Clamp01(Timer / TimeEnd);
        m_visual.localPosition = m_basePosition + Vector3.down * progress;
        m_visual.localScale = new Vector3(m_baseScale.x, m_baseScale.y * (1f - 0.5f * progress), m_baseScale.z);
        // At progress 0.5 the visual is 0.5 lower, 0.75 as tall, with colour −0.25 per channel.
        SetMeshesColor(unit, new Color(-0.5f * progress, -0.5f * progress, -0.5f * progress, 1f));
        return progress < 1f;
    }
}
