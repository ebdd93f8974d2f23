using UnityEngine;

/// <summary>
/// Opens or closes the door of a turtle over the duration, along the curve when one is given.
/// </summary>
public class TurtleDoorAnimation : UnitAnimation
{
    private const float OpenAngle = -90f;

    private bool m_open;
    private AnimationCurve m_curve;

    public TurtleDoorAnimation(bool open, float duration, AnimationCurve curve) : base("TurtleDoor", duration)
    {
        m_open = open;
        m_curve = curve;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        Timer += deltaTime;
        float progress = TimeEnd > 0f ? Mathf.Clamp01(Timer / TimeEnd) : 1f;
        if (m_curve != null)
            progress = m_curve.Evaluate(progress);

        Transform door = ((Turtle)unit).TurtleMono.Door;
        if (door != null)
            door.localRotation = Quaternion.Euler(OpenAngle * (m_open ? progress : 1f - progress), 0f, 0f);

        return Timer < TimeEnd;
    }
}
