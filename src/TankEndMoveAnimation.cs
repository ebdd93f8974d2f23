/// <summary>
/// A tank brakes: its model dips forward.
/// </summary>
public class TankEndMoveAnimation : UnitAnimation
{
    public TankEndMoveAnimation() : base("TankEndMove", 0.4f)
    {
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        return Tilt(unit, deltaTime, 6f);
    }
}
