/// <summary>
/// The delay before a tank moves: its model rears back as it starts, then settles.
/// </summary>
public class TankPrepareMoveAnimation : UnitAnimation
{
    public TankPrepareMoveAnimation() : base("TankPrepareMove", 0.4f)
    {
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        return Tilt(unit, deltaTime, -8f);
    }
}
