using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A mercenary: a special soldier of the player's squad, with its own life, size and picture. It can come back to life
/// as many times as the tech tree allows (GlobalsVariables.MercsReviveCount) before it dies for good.
/// </summary>
public class Mercenary : Soldier
{
    private const float ReviveDelay = 2f;

    public bool MercenaryEjection;

    protected MercenaryMonoBehavior m_mercenaryMonoBehavior;
    private int m_reviveCount;

    public override bool IsSpecialUnit
    {
        get { return true; }
    }

    public bool HasReviveCount
    {
        get { return m_reviveCount > 0; }
    }

    public virtual int GetInitialLife()
    {
        return m_mercenaryMonoBehavior.InitialLife;
    }

    public override void Initialize()
    {
        m_mercenaryMonoBehavior = GameObject.GetComponent<MercenaryMonoBehavior>();
        UnitSizeX = m_mercenaryMonoBehavior.Infos.UnitSizeX;
        UnitSizeY = m_mercenaryMonoBehavior.Infos.UnitSizeY;
        TextureOverride = m_mercenaryMonoBehavior.Infos.TextureName;
        InitialLife = (int)(GetInitialLife() * (1f + GlobalsVariables.MercsHPBoost / 100f));
        Life = InitialLife;
        m_reviveCount = GlobalsVariables.MercsReviveCount;

        base.Initialize();
    }

    public override bool UpdateInternal(bool stopMove)
    {
        return base.UpdateInternal(stopMove || MercenaryEjection);
    }

    /// <summary>
    /// The closest unit of these squads that can be shot, within the range of the position; null when there is none.
    /// </summary>
    public Unit FindClosestUnit(Vector3 position, List<Squad> squads, float range)
    {
        Unit closest = null;
        float best = range * range;
        foreach (Squad squad in squads)
        {
            foreach (Unit unit in squad.Units)
            {
                if (unit.IsDead || unit.Life <= 0 || !unit.Targetable)
                    continue;

                float distance = GenericTool.GetDistanceWithoutYSq(unit.Position, position);
                if (distance < best)
                {
                    best = distance;
                    closest = unit;
                }
            }
        }
        return closest;
    }

    /// <summary>
    /// The mercenary leaves the battle at once, with no revival.
    /// </summary>
    public void DisappearAndDestroy()
    {
        MercenaryEjection = false;
        m_reviveCount = 0;
        Hide();
        Kill(true);
    }

    /// <summary>
    /// Back to life: full life, visible and free to move again.
    /// </summary>
    public virtual void ReviveCallBack()
    {
        Life = InitialLife;
        IsDead = false;
        IsParalyzed = false;
        MercenaryEjection = false;
        m_animationState = AnimationState.None;
        Show();
        Sprite.SetColor(new Color(0f, 0f, 0f, 1f));
        ForceTextureUpdate();
    }

    protected override void InternalKill()
    {
        ClassicGameplay.Instance.MercenaryLost++;

        if (!HasReviveCount)
        {
            if (Squad.SpecialUnit == this)
                Squad.SpecialUnit = null;
            base.InternalKill();
            return;
        }

        m_reviveCount--;
        IsParalyzed = true;
        Stop();
        Hide();
        ClassicGameplay.Instance.StartCoroutine(Revive());
    }

    private IEnumerator Revive()
    {
        GameObject beam = Resources.Load("Mercenaries/DeathBeam") as GameObject;
        if (beam != null)
        {
            GameObject instance = Object.Instantiate(beam, Position, Quaternion.identity) as GameObject;
            instance.GetComponent<MercenaryDeathBeam>().Revive = true;
        }

        yield return new WaitForSeconds(ReviveDelay);
        if (GameObject != null)
            ReviveCallBack();
    }
}
