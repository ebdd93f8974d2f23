using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One gun of a van's burst (ShootRafale): it fires its shots, one per cooldown, at soldiers of the player between its
/// minimum and maximum range. The guns of one van take turns; an FX-only gun shoots without doing damage.
/// </summary>
public class ShooterRafale : MonoBehaviour
{
    private const float ShootSpeed = 60f;

    public bool FXOnly;

    private GenericUnit m_unit;
    private int m_shootCount;
    private float m_shootCooldown;
    private float m_rangeMin;
    private float m_rangeMax;
    private int m_macroTileIndex;
    private float m_startDelay;

    public void Initialise(GenericUnit unit, int shootCount, float shootCooldown, float rangeMin, float rangeMax, int macroTileIndex = -1)
    {
        m_unit = unit;
        m_shootCount = shootCount;
        m_shootCooldown = shootCooldown;
        m_rangeMin = rangeMin;
        m_rangeMax = rangeMax;
        m_macroTileIndex = macroTileIndex;
        FXOnly = false;
        StartCoroutine(Shoot());
    }

    /// <summary>
    /// The shooter's turn among the guns of the van: its shots come index/count of a cooldown after the first gun's.
    /// </summary>
    public void SetShootLimitation(int index, int count)
    {
        m_startDelay = count > 0 ? m_shootCooldown * (index % count) / count : 0f;
    }

    private IEnumerator Shoot()
    {
        yield return null;
        yield return new WaitForSeconds(m_startDelay);

        for (int i = 0; i < m_shootCount && m_unit != null && !m_unit.IsDead; i++)
        {
            Unit target = FindTarget();
            if (target != null)
            {
                Vector3 diff = target.GetHitPosition() - transform.position;
                diff.y = 0;
                ShootManager.Instance.AddShoot(transform.position, m_unit.Team, target, FXOnly ? 0 : m_unit.TeamInformation.ShootDamage,
                    FXOnly ? 0 : m_unit.TeamInformation.ShootAreaDamage, diff.magnitude, diff.normalized, ShootSpeed, m_macroTileIndex);
            }
            yield return new WaitForSeconds(m_shootCooldown);
        }

        GetComponent<PoolObject>().Despawn();
    }

    private Unit FindTarget()
    {
        List<Unit> candidates = new List<Unit>();
        foreach (Squad squad in SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer))
        {
            foreach (Unit unit in squad.Units)
            {
                float distance = GenericTool.GetDistanceWithoutYSq(unit.Position, transform.position);
                if (!unit.IsDead && distance >= m_rangeMin * m_rangeMin && distance <= m_rangeMax * m_rangeMax)
                    candidates.Add(unit);
            }
        }
        return candidates.Count == 0 ? null : candidates[Random.Range(0, candidates.Count)];
    }
}
