using UnityEngine;

/// <summary>
/// The component of the modular boss: it makes the BossGeneric and holds its modules (legs, body, cannons, decorations),
/// its loot and how much of its life a soldier's shot takes.
/// </summary>
public class BossGenericMonoBehavior : UnitMonoBehaviour
{
    public GameObject PrefabBody;
    public GameObject PrefabBossLoot;

    [HideInInspector]
    public BossLegsMonoBehavior Legs;
    [HideInInspector]
    public BossBodyMonoBehavior Body;
    [HideInInspector]
    public BossCannonMonoBehavior LongCannon;
    [HideInInspector]
    public BossCannonMonoBehavior[] Cannons = new BossCannonMonoBehavior[2];
    [HideInInspector]
    public GameObject FrontDeco;
    [HideInInspector]
    public GameObject BackDeco;
    [HideInInspector]
    public BossMonoBehavior.BossPartCannonType UpgradeCannon0;
    [HideInInspector]
    public BossMonoBehavior.BossPartCannonType UpgradeCannon1;
    [HideInInspector]
    public BossMonoBehavior.BossPartCannonType UpgradeLongCannon;

    [Header("Damage of the soldiers")]
    public float MinSoldierPercentDamage = 0.5f;
    public float MaxSoldierPercentDamage = 2f;
    public float MinSoldierRef = 1f;
    public float MaxSoldierRef = 30f;

    protected override Unit CreateUnit()
    {
        return new BossGeneric();
    }

    public BossGeneric.AnimationState GetAnimationState()
    {
        return ((BossGeneric)Unit).GetAnimationState();
    }

    public float GetRemainingLifePercent()
    {
        return Mathf.Clamp01((float)Unit.Life / InitialLife);
    }
}
