using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Units dropped from the sky: each falls from its height to the ground in the falling time, and raises a cloud of dust when it lands.
/// One instance is shared by every unit of the dropped squad.
/// </summary>
public class SpawnFallAnimation : UnitAnimation
{
    private float m_smokeScale;
    private float m_height;
    private Dictionary<Unit, float> m_timers = new Dictionary<Unit, float>();

    public SpawnFallAnimation(float landingSmokeScale, float fallingHeight, float fallingTime) : base("SpawnFallAnimation", fallingTime)
    {
        m_smokeScale = landingSmokeScale;
        m_height = fallingHeight;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        float timer;
        m_timers.TryGetValue(unit, out timer);
        timer += deltaTime;
        m_timers[unit] = timer;

        float progress = Mathf.Clamp01(timer / TimeEnd);
        unit.Position.y = m_height * (1f - progress * progress);
        if (progress < 1f)
            return true;

        GameObject smoke = Resources.Load("Feedbacks/Smoke") as GameObject;
        if (smoke != null)
        {
            GameObject landing = Object.Instantiate(smoke, unit.Position, Quaternion.identity) as GameObject;
            landing.transform.localScale *= m_smokeScale;
        }
        return false;
    }
}
