/// <summary>
/// The boss's wreck sinks over the given time.
/// </summary>
public class BossDeath : TankDeath
{
    public BossDeath(float duration) : base(duration)
    {
        Name = "BossDeath";
    }
}
