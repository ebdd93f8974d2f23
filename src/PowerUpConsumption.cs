/*
 * Runs one power-up for its duration. Awake reads the type and duration from PowerUpsManager. A
 * Logistic power-up only applies its effect to the first player squad. Any other type marks every
 * player squad, applies the effect once per team, and adds animations to each soldier. Update ends
 * the run when the time is up. KillConsumption, which runs at most once, restores the saved shoot
 * rates, clears the squad flags and PowerUpActual, resets soldier sizes, removes the animations
 * and destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A power-up in use, for its duration: it applies its effect to the player's squads (faster shots, invincibility,
/// tank strike), plays its animations on their soldiers and takes it all back at the end.
/// </summary>
public class PowerUpConsumption : MonoBehaviour
{
    [HideInInspector]
    public bool IsRealPowerUp;

    private PowerUpsManager.PowerUpsType m_type;
    private float m_duration;
    private float m_startTime;
    private bool m_ended;
    /// <summary>
    /// Each team's shoot rate from before the effect, keyed by team so a team shared by several
    /// squads gets the effect only once; KillConsumption writes these back.
    /// </summary>
    private readonly Dictionary<TeamInformation, float> m_shootRates = new Dictionary<TeamInformation, float>();
    /// <summary>
    /// Every unit given animations, so KillConsumption can reset its size and strip them.
    /// </summary>
    private readonly List<Unit> m_animatedUnits = new List<Unit>();

    void Awake()
    {
        PowerUpsManager manager = PowerUpsManager.Instance;
        // Type and duration are read once here, so the manager's PowerUp and Durability must
        // already hold this power-up when the component wakes.
        m_type = manager.PowerUp;
        m_duration = manager.Durability;
        m_startTime = Time.time;

        List<Squad> squads = SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer);
        if (m_type == PowerUpsManager.PowerUpsType.Logistic)
        {
            // Logistic touches only the first squad: no PowerUpActual, no flags, no saved shoot
            // rate and no animations, so KillConsumption has nothing to restore for it.
            if (squads.Count > 0)
                ApplyEffect(squads[0]);
            return;
        }

        manager.PowerUpActual = m_type;
        foreach (Squad squad in squads)
        {
            squad.PowerUpConsumed = true;
            if (!m_shootRates.ContainsKey(squad.TeamInformation))
            {
                m_shootRates.Add(squad.TeamInformation, squad.TeamInformation.ShootRate);
                ApplyEffect(squad);
            }
            AddAnimations(squad);
        }
    }

    private void ApplyEffect(Squad squad)
    {
        Delegate action;
        // A type with no entry in PowerUpsDico applies nothing; an entry of another delegate type
        // makes the cast throw, and the returned float is ignored.
        if (PowerUpsManager.Instance.PowerUpsDico.TryGetValue(m_type, out action))
            ((Func<Squad, PowerUpsManager.PowerUpsType, float>)action)(squad, m_type);
    }

    void Update()
    {
        if (!m_ended && GetTimeLeft() <= 0f)
            KillConsumption();
    }

    public float GetTimeLeft()
    {
        // Example: duration 8, started at time 10, now 15 gives 3; the value turns negative once
        // time is up.
        return m_duration - (Time.time - m_startTime);
    }

    public PowerUpsManager.PowerUpsType GetPowerUpType()
    {
        return m_type;
    }

    /// <summary>
    /// Plays the animations of the power-up on the soldiers of the squad.
    /// </summary>
    public void AddAnimations(Squad squad)
    {
        PowerUpsManager.PowerUpsInfos infos = PowerUpsManager.Instance.GetPowerUpInfos(m_type);
        if (infos == null || infos.AnimationsInfos == null || infos.AnimationsInfos.Length == 0)
            return;

        // The level is clamped to the table: level 5 with 3 entries uses index 2, and a negative
        // level uses 0.
        PowerUpsManager.AnimationsInfos animations = infos.AnimationsInfos[Mathf.Clamp(infos.CurrentPowerUpLevel, 0, infos.AnimationsInfos.Length - 1)];
        foreach (Unit unit in squad.Units)
        {
            foreach (PowerUpsManager.PowerUpsAnimationsInfos animation in animations.Infos)
            {
                // The animation's name is the enum text, which KillConsumption later uses to find
                // and remove it.
                string name = animation.Name.ToString();
                switch (animation.Name)
                {
                    case PowerUpsManager.AnimationTypes.Bump:
                    case PowerUpsManager.AnimationTypes.BumpXY:
                        unit.Animations.Add(new SoldierJumpAnimation(name, animation.TimeToWait, animation.Durability, animation.Value, animation.Color));
                        break;
                    case PowerUpsManager.AnimationTypes.Flash:
                    case PowerUpsManager.AnimationTypes.Halo:
                        unit.Animations.Add(new UnitAnimationFlash(name, animation.TimeToWait, animation.Durability, animation.Value, animation.Color));
                        break;
                    case PowerUpsManager.AnimationTypes.Resize:
                        // Resize changes the size at once instead of queuing an animation;
                        // KillConsumption sets the factor back to 1.
                        Resize(unit, animation.Value);
                        break;
                }
            }
            m_animatedUnits.Add(unit);
        }
    }

    private static void Resize(Unit unit, float factor)
    {
        // Size is the default times the factor, so a factor of 1 restores the default, not the
        // size before the power-up.
        unit.UnitSizeX = unit.UnitDefaultSizeX * factor;
        unit.UnitSizeY = unit.UnitDefaultSizeY * factor;
        Soldier soldier = unit as Soldier;
        if (soldier != null && soldier.Sprite != null)
            soldier.Sprite.SetSizeXY(unit.UnitSizeX, unit.UnitSizeY);
    }

    /// <summary>
    /// Ends the power-up now and takes its effects back.
    /// </summary>
    public void KillConsumption()
    {
        if (m_ended)
            return;
        // The flag is set before undoing anything, so a later Update or an outside call returns at
        // once.
        m_ended = true;

        foreach (KeyValuePair<TeamInformation, float> shootRate in m_shootRates)
            shootRate.Key.ShootRate = shootRate.Value;

        if (m_type != PowerUpsManager.PowerUpsType.Logistic)
        {
            foreach (Squad squad in SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer))
                squad.PowerUpConsumed = false;
            // PowerUpActual is cleared only if it still holds this type, leaving a newer
            // power-up's value alone.
            if (PowerUpsManager.Instance.PowerUpActual == m_type)
                PowerUpsManager.Instance.PowerUpActual = PowerUpsManager.PowerUpsType.None;
        }

        foreach (Unit unit in m_animatedUnits)
        {
            if (unit.IsDead)
                continue;
            Resize(unit, 1f);
            // FindAll returns a new list, so removing from unit.Animations inside the loop is
            // allowed; any animation named like an AnimationTypes member is removed, whatever
            // added it.
            foreach (UnitAnimation animation in unit.Animations.FindAll(a => Enum.IsDefined(typeof(PowerUpsManager.AnimationTypes), a.Name)))
            {
                animation.Dispose();
                unit.Animations.Remove(animation);
            }
        }

        Destroy(gameObject);
    }
}
