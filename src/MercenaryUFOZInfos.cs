using System;

/// <summary>
/// The settings of the UFO mercenary: its life, the reach of its search for geysers and the time between two shots.
/// </summary>
[Serializable]
public class MercenaryUFOZInfos : MercenaryBehaviorInfos
{
    public int Life = 200;
    public float GeyserRange = 15f;
    public float ShootDelay = 3f;
}
