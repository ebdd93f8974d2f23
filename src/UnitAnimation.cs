using UnityEngine;

/// <summary>
/// A timed effect played on a unit: Update returns false once it is over.
/// </summary>
public abstract class UnitAnimation
{
    public string Name;
    public float Timer;
    public float TimeEnd;
    public float WaitOffset;

    private Unit m_offsetUnit;
    private Vector3 m_appliedOffset;
    private Transform m_tilted;
    private Quaternion m_tiltBase;

    protected UnitAnimation(string name)
    {
        Name = name;
        TimeEnd = float.MaxValue;
    }

    protected UnitAnimation(string name, float timeEnd)
    {
        Name = name;
        TimeEnd = timeEnd;
    }

    public bool Update(Unit unit, float deltaTime)
    {
        if (WaitOffset > 0)
        {
            WaitOffset -= deltaTime;
            return true;
        }

        if (UpdateInternal(unit, deltaTime))
            return true;

        Dispose();
        return false;
    }

    protected abstract bool UpdateInternal(Unit unit, float deltaTime);

    /// <summary>
    /// Gives the unit back what the animation changed.
    /// </summary>
    public virtual bool Dispose()
    {
        if (m_offsetUnit != null)
        {
            m_offsetUnit.DrawingOffset -= m_appliedOffset;
            m_appliedOffset = Vector3.zero;
        }
        if (m_tilted != null)
            m_tilted.localRotation = m_tiltBase;
        return false;
    }

    /// <summary>
    /// Moves the drawing of the unit by the change of this animation's offset, so that several animations can play at once.
    /// </summary>
    protected void ApplyOffset(Unit unit, Vector3 offset)
    {
        m_offsetUnit = unit;
        unit.DrawingOffset += offset - m_appliedOffset;
        m_appliedOffset = offset;
    }

    /// <summary>
    /// Pitches the model of a vehicle by angle * sin(PI * Timer / TimeEnd): a tilt that comes back by the end.
    /// </summary>
    protected bool Tilt(Unit unit, float deltaTime, float angle)
    {
        if (m_tilted == null)
        {
            m_tilted = GetVisual(unit);
            if (m_tilted == null)
                return false;
            m_tiltBase = m_tilted.localRotation;
        }

        Timer += deltaTime;
        if (Timer >= TimeEnd)
            return false;

        m_tilted.localRotation = m_tiltBase * Quaternion.Euler(angle * Mathf.Sin(Mathf.PI * Timer / TimeEnd), 0f, 0f);
        return true;
    }

    protected static void SetSpriteColor(Unit unit, Color color)
    {
        Soldier soldier = unit as Soldier;
        if (soldier != null && soldier.Sprite != null)
            soldier.Sprite.SetColor(color);
    }

    protected static void SetMeshesColor(Unit unit, Color color)
    {
        if (unit.GameObject == null)
            return;
        foreach (MeshRenderer mesh in unit.GameObject.GetComponentsInChildren<MeshRenderer>())
            mesh.material.SetColor("_AddColor", color);
    }

    /// <summary>
    /// The colour added to a unit: to the sprite of a soldier, to the meshes of a vehicle.
    /// </summary>
    protected static void SetAddedColor(Unit unit, Color color)
    {
        if (unit is Soldier)
            SetSpriteColor(unit, color);
        else
            SetMeshesColor(unit, color);
    }

    /// <summary>
    /// The model of a vehicle: the first child of its game object, so that the heading of the object stays free.
    /// </summary>
    protected static Transform GetVisual(Unit unit)
    {
        if (unit.GameObject == null)
            return null;
        BossGeneric boss = unit as BossGeneric;
        if (boss != null && boss.BossMonoBehavior != null && boss.BossMonoBehavior.Body != null)
            return boss.BossMonoBehavior.Body.transform;
        Transform transform = unit.GameObject.transform;
        return transform.childCount > 0 ? transform.GetChild(0) : transform;
    }
}
