/*
 * Offers two shot patterns that other code triggers: a ring of explosive shells, and a burst at
 * the closest enemy. Both reach ShootRange scaled by RangeModifierSpecialWeapon. The enemies
 * depend on which team the mercenary is on.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A gatling mercenary driven by its behaviour tree (SquadSpecialAction): it sprays shells all around it,
/// or a burst at the closest enemy.
/// </summary>
public class MercenaryTerminatorDefense : Mercenary
{
    private const int CircleShoots = 16;
    private const int ClassicShoots = 6;
    private const float ShootSpeed = 40f;

    public MercenaryBehaviorInfos Infos;

    public void SpecialShootCircle()
    {
        float range = TeamInformation.ShootRange * Infos.RangeModifierSpecialWeapon;
        for (int i = 0; i < CircleShoots; i++)
        {
            // 16 shots spaced 2π/16 apart, one every 22.5 degrees, starting along +x in the ground
            // plane.
            float angle = i * 2f * Mathf.PI / CircleShoots;
            ShootManager.Instance.AddExplosiveShoot(Position + Vector3.up * 1.5f, Team, 2f, TeamInformation.ShootDamage, TeamInformation.ShootAreaDamage,
                range, new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)), ShootSpeed, -1);
        }
        AudioController.Play("Fight_Merc_Schwarzy_Ricochets");
    }

    public void SpecialShootClassic()
    {
        Unit target = FindClosestUnit(Position, GetEnemies(), TeamInformation.ShootRange * Infos.RangeModifierSpecialWeapon);
        if (target == null)
            return;

        Vector3 diff = target.GetHitPosition() - Position;
        diff.y = 0;
        // With y flattened the unit turns only horizontally, and the burst travels this flat
        // distance.
        LookAt(diff, true);
        for (int i = 0; i < ClassicShoots; i++)
        {
            // Each shot is 5 faster than the one before, so the 6 shots go at speeds 40 to 65 and
            // arrive staggered.
            ShootManager.Instance.AddShoot(Position + Vector3.up * 1.5f, Team, target, TeamInformation.ShootDamage, TeamInformation.ShootAreaDamage,
                diff.magnitude, diff.normalized, ShootSpeed + i * 5f, -1);
        }
        AudioController.Play("Fight_Merc_Schwarzy_Shooting_Lp");
    }

    private List<Squad> GetEnemies()
    {
        // The player's team shoots at the enemy squads; any other team shoots at the player's
        // squads.
        return Team == TeamInformations.TeamPlayer ? SoldiersManager.Instance.GetSquadEnemies() : SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer);
    }
}
