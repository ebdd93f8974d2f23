using System;

/// <summary>
/// The settings of the psycho mercenary: its life and the reach of the shield that stops the canon shells.
/// </summary>
[Serializable]
public class MercenaryPsychoInfos : MercenaryBehaviorInfos
{
    public int Life = 300;
    public float ShieldRange = 6f;
}
