/// <summary>
/// The recoil of a tank's shot; the tank waits for its end before doing anything else.
/// </summary>
public class TankPrepareShootAnimation : UnitAnimation
{
    public TankPrepareShootAnimation() : base("TankPrepareShoot", 0.5f)
    {
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        return Tilt(unit, deltaTime, -10f);
    }
}
