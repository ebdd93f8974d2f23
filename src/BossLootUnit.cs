/*
 * Runs a loot crate as a stationary unit. It becomes focusable after 1.2 s of play time counted
 * from the player's first move. When it is killed, a coroutine plays the explosion, adds gauge,
 * and spawns either a power-up or a random item squad. The squad stays disabled until 3 s after
 * the crate object is destroyed, and then the unit is removed from its squad.
 */
using System;
using System.Collections;
using UnityEngine;

public class BossLootUnit : Unit
{
    /// <summary>
    /// Invoked with the crate and the new squad, but only when an item squad is spawned.
    /// </summary>
    public Action<BossLootUnit, Squad> OnUnitSpawned;
    /// <summary>
    /// Accumulates only after ClassicGameplay.Instance.FirstMoveDone is set.
    /// </summary>
    private float m_lifeTime;
    private int m_initialLife = 100;

    public BossLootUnit()
    {
    }

    public static Squad Create(GameObject prefab, Vector3 spawnPoint)
    {
        Squad squad = SoldiersManager.Instance.CreateASquadOf(prefab, 100, spawnPoint, null, 0, false, string.Empty, false, true, false, true);
        squad.DisableShoot = true;
        // Cannot be focused at first; UpdateInternal enables focus after 1.2 s of lifetime.
        squad.FirstUnit.Focusable = false;
        return squad;
    }

    public override void Stop()
    {
    }

    public bool IsPowerUp;

    public override float Spacing
    {
        get { return 1; }
    }

    public override float Radius
    {
        get { return 1; }
    }

    public override bool HasDestination
    {
        get { return false; }
    }

    public override void InitializePosition(Vector3 position)
    {
        GameObject.transform.position = position;
        Position = position;
        Destination = position;
        CylinderSize = 3;
    }

    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        m_teamInformation = new TeamInformation(teamInfos);
        // Life is fixed at 100 whatever the team settings say.
        m_teamInformation.Life = m_initialLife;
        m_teamInformation.StopToFire = true;
        Life = m_initialLife;
    }

    protected override void InternalHit()
    {
        if (GetAnimation<UnitAnimationHit>() == null)
        {
            Animations.Add(new UnitAnimationHit("Hit"));
        }
    }

    protected override void InternalKill()
    {
        Squad.ShowWarningUI = false;
        Squad.PersistantWarningUI = false;
        // The coroutine is hosted on NetworkWrapper.Instance, because the unit is created with new
        // and cannot run coroutines itself.
        NetworkWrapper.Instance.StartCoroutine(SpawnUnit());

        // Adds 1 to a tracked success value, only while the boss mode is in its Fight state.
        if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Fight)
        {
            SuccesManager.Instance.AddVarData("AA029", 1);
        }
    }

    private IEnumerator SpawnUnit()
    {
        // Stops at once if the crate object is already gone.
        if (GameObject == null)
        {
            yield break;
        }

        UI.Instance.FeedbackKillManager.AddFeedbackScreenPosition(GameObject.transform.position);
        ClassicGameplay.Instance.AddGauge(GameObject.GetComponent<BossLootMonobehavior>().GaugeToAdd, false);
        GameObject.GetComponent<BossLootMonobehavior>().PrefabExplosion.GetComponent<ParticleSystem>().Play();
        // Removes the crate's first child while the explosion plays.
        UnityEngine.Object.Destroy(GameObject.transform.GetChild(0).gameObject);

        yield return new WaitForSeconds(0.4f);
        Squad squad = null;

        // A power-up spawns only for power-up crates when the gameplay allows one; otherwise a
        // random item squad is created and kept disabled.
        if (IsPowerUp && GameObject.GetComponent<BossLootMonobehavior>().TryGetPowerUp())
        {
            ClassicGameplay.Instance.SpawnPowerUp(GameObject.transform.position, false);
        }
        else
        {
            BossLootMonobehavior.BossLootItemInformation itemInfo = GameObject.GetComponent<BossLootMonobehavior>().GetRandomItem();
            squad = CommonLoader.Instance.CreateSquadFromSpecialItem(itemInfo.Item, itemInfo.Upgrade, 0, 0, GameObject.GetComponent<BossLootMonobehavior>().WorldTagName, GameObject);

            if (OnUnitSpawned != null)
            {
                OnUnitSpawned(this, squad);
            }

            squad.FirstUnit.AreaToDefend = GameObject.GetComponent<BossLootMonobehavior>().WorldTagName;
            squad.Enabled = false;
        }

        yield return new WaitForSeconds(0.65f);
        // The crate object is destroyed 1.05 s after the kill, and the squad is enabled 3 s later.
        UnityEngine.Object.Destroy(GameObject);

        yield return new WaitForSeconds(3f);

        if (squad != null)
        {
            squad.Enabled = true;
        }

        // A new squad starts paused if gameplay input currently forbids moving.
        if (!UI.Instance.InputsGameplay.CanMove && squad != null)
        {
            squad.Paused = true;
        }

        Squad.Remove(this);
    }

    public override bool UpdateInternal(bool stopMove)
    {
        if (!ClassicGameplay.Instance.FirstMoveDone)
        {
            return false;
        }

        m_lifeTime += Time.deltaTime;

        if (m_lifeTime > 1.2f && !Focusable)
        {
            Focusable = true;
        }

        UpdateAnimations();
        // Always false: the crate never moves.
        return false;
    }
}
