using UnityEngine;

/// <summary>
/// A soldier that appears: it drops from a height and its sprite goes from transparent to opaque.
/// </summary>
public class UnitAnimationSpawn : UnitAnimation
{
    private float m_height;

    public UnitAnimationSpawn(string name, float timeEnd, float height) : base(name, timeEnd)
    {
        m_height = height;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        Timer += deltaTime;
        float progress = Mathf.Clamp01(Timer / TimeEnd);

        ApplyOffset(unit, Vector3.up * (m_height * (1f - progress)));
        SetSpriteColor(unit, new Color(0f, 0f, 0f, progress));

        Soldier soldier = unit as Soldier;
        if (soldier != null && soldier.Sprite != null)
            soldier.Sprite.SetPosition(unit.Position + unit.DrawingOffset, false);

        return progress < 1f;
    }
}
