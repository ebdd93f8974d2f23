/*
 * WaitOffset is set from timeToWait; each update then raises the unit along a sine arc and adds up
 * to 30% of the colour, and Dispose clears that tint if the unit still lives.
 */
using UnityEngine;

/// <summary>
/// A soldier jumps once: up and down over the duration, lit by the colour at the top.
/// </summary>
public class SoldierJumpAnimation : UnitAnimation
{
    private float m_height;
    private Color m_color;
    private Unit m_unit;

    public SoldierJumpAnimation(string name, float timeToWait, float duration, float height, Color color) : base(name, duration)
    {
        WaitOffset = timeToWait;
        m_height = height;
        m_color = color;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        // Kept so that Dispose can reset the tint of the last unit updated.
        m_unit = unit;
        Timer += deltaTime;
        if (Timer >= TimeEnd)
            return false;

        // Sine of pi*t/T is 0 at both ends and 1 halfway; with height 2 and T = 1, at t = 0.25 the
        // offset is about 1.41.
        float jump = Mathf.Sin(Mathf.PI * Timer / TimeEnd);
        ApplyOffset(unit, Vector3.up * (jump * m_height));
        SetAddedColor(unit, new Color(m_color.r * jump * 0.3f, m_color.g * jump * 0.3f, m_color.b * jump * 0.3f, 1f));
        return true;
    }

    public override bool Dispose()
    {
        if (m_unit != null && !m_unit.IsDead)
            SetAddedColor(m_unit, new Color(0f, 0f, 0f, 1f));
        return base.Dispose();
    }
}
