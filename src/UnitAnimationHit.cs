using UnityEngine;

/// <summary>
/// A unit that takes a hit flashes white, fading back to its colour.
/// </summary>
public class UnitAnimationHit : UnitAnimation
{
    private const float Duration = 0.2f;
    private Unit m_unit;

    public UnitAnimationHit(string name) : base(name, Duration)
    {
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        m_unit = unit;
        Timer += deltaTime;
        if (Timer >= TimeEnd)
            return false;

        float white = 1f - Timer / TimeEnd;
        SetAddedColor(unit, new Color(white, white, white, 1f));
        return true;
    }

    public override bool Dispose()
    {
        if (m_unit != null && !m_unit.IsDead)
            SetAddedColor(m_unit, new Color(0f, 0f, 0f, 1f));
        return base.Dispose();
    }
}
