using UnityEngine;

/// <summary>
/// A soldier jumps once: up and down over the duration, lit by the colour at the top.
/// </summary>
public class SoldierJumpAnimation : UnitAnimationFlash
{
    public SoldierJumpAnimation(string name, float timeToWait, float duration, float factor, Color color)
        : base(name, timeToWait, duration, factor, color)
    {
        TimeEnd = duration;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        Timer += deltaTime;
        if (Timer >= TimeEnd)
            return false;

        float height = Mathf.Sin(Mathf.PI * Timer / TimeEnd);
        ApplyOffset(unit, Vector3.up * (height * m_value));
        Apply(unit, new Color(m_color.r * height * 0.3f, m_color.g * height * 0.3f, m_color.b * height * 0.3f, 1f));
        return true;
    }
}
