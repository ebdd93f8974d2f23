using UnityEngine;

/// <summary>
/// The component of the mercenary prefab: from the infos of the chosen mercenary, it makes the mercenary of the right kind
/// with the settings of that kind.
/// </summary>
public class MercenaryMonoBehavior : UnitMonoBehaviour
{
    public MercenariesManager.MercenaryInfos Infos;
    public MercenaryGatlingLiteInfos GatlingInfos = new MercenaryGatlingLiteInfos { Life = 250, SleepAfterShoot = 1.5f, DamagePerShot = 30, RangePerShot = 2f };
    public MercenaryGatlingLiteInfos GatlingLiteInfos = new MercenaryGatlingLiteInfos { Life = 150, SleepAfterShoot = 1.5f, DamagePerShot = 15, RangePerShot = 2f };
    public MercenaryPsychoInfos PsychoInfos = new MercenaryPsychoInfos();
    public MercenaryUFOZInfos UFOZInfos = new MercenaryUFOZInfos();
    public MercenaryBehaviorInfos TerminatorInfos = new MercenaryBehaviorInfos();

    protected override Unit CreateUnit()
    {
        switch (Infos.Type)
        {
            case MercenaryType.Gatling:
                return new MercenaryGatling { Infos = GatlingInfos };
            case MercenaryType.GatlingLite:
                return new MercenaryGatlingLite { Infos = GatlingLiteInfos };
            case MercenaryType.AntiCanon:
                return new MercenaryPsycho { Infos = PsychoInfos };
            case MercenaryType.AntiGeyser:
                return new MercenaryUFOZ { Infos = UFOZInfos };
            default:
                return new MercenaryTerminatorDefense { Infos = TerminatorInfos };
        }
    }
}
