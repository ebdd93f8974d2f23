using UnityEngine;

/// <summary>
/// A helicopter back at its hive: it goes down to the hive, takes a new bomb and climbs back to its height.
/// UpdateInternal is true once it is ready to attack again.
/// </summary>
public class Reloading
{
    private const float HiveDistanceSqr = 9f;

    public Transform FlyingParent;
    public float Speed;

    private HeliPigment m_helicopter;
    private HeliTower m_tower;
    private bool m_loaded;

    public Reloading(HeliPigment helicopter, HeliTower tower, HeliPigmentMonoBehavior settings)
    {
        m_helicopter = helicopter;
        m_tower = tower;
    }

    public void Reset()
    {
        m_loaded = false;
    }

    public bool UpdateInternal()
    {
        Vector3 position = FlyingParent.localPosition;
        if (!m_loaded)
        {
            if (GenericTool.GetDistanceWithoutYSq(m_helicopter.Position, m_tower.ReloadingPosition) > HiveDistanceSqr)
                return false;

            position.y = Mathf.MoveTowards(position.y, 0f, Speed * Time.deltaTime);
            FlyingParent.localPosition = position;
            if (position.y <= 0f)
            {
                m_helicopter.GetBomb();
                m_loaded = true;
            }
            return false;
        }

        position.y = Mathf.MoveTowards(position.y, m_tower.HighPositionReloading, Speed * Time.deltaTime);
        FlyingParent.localPosition = position;
        return position.y >= m_tower.HighPositionReloading;
    }
}
