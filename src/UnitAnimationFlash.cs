using UnityEngine;

/// <summary>
/// Adds a colour to the unit for Durability seconds (after a wait), then gives it back its own.
/// </summary>
public class UnitAnimationFlash : UnitAnimation
{
    public float Durability;
    private float m_value;
    private Color m_color;
    private Unit m_unit;

    public UnitAnimationFlash(string name, float timeToWait, float durability, float value, Color color) : base(name)
    {
        WaitOffset = timeToWait;
        Durability = durability;
        m_value = value;
        m_color = color;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        m_unit = unit;
        Timer += deltaTime;
        Durability -= deltaTime;
        if (Durability <= 0f)
            return false;

        SetAddedColor(unit, new Color(m_color.r * m_value, m_color.g * m_value, m_color.b * m_value, 1f));
        return true;
    }

    public override bool Dispose()
    {
        if (m_unit != null && !m_unit.IsDead)
            SetAddedColor(m_unit, new Color(0f, 0f, 0f, 1f));
        return base.Dispose();
    }
}
