using UnityEngine;

/// <summary>
/// The sprite of a dying soldier fades out; an enemy's whitens as it goes.
/// </summary>
public class UnitAnimationFade : UnitAnimation
{
    private float m_power;
    private bool m_toWhite;

    public UnitAnimationFade(string name, float timeEnd, float power, bool toWhite) : base(name, timeEnd)
    {
        m_power = power;
        m_toWhite = toWhite;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        Timer += deltaTime;
        float progress = Mathf.Clamp01(Timer / TimeEnd);
        float white = m_toWhite ? progress : 0f;

        SetSpriteColor(unit, new Color(white, white, white, 1f - Mathf.Pow(progress, m_power)));
        return progress < 1f;
    }
}
