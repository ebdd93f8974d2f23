using System;

/// <summary>
/// The settings every mercenary behaviour shares: how far its special weapon reaches, as a factor of its shoot range.
/// </summary>
[Serializable]
public class MercenaryBehaviorInfos
{
    public float RangeModifierSpecialWeapon = 1f;
}
