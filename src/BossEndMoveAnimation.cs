/// <summary>
/// The boss dips forward as it stops.
/// </summary>
public class BossEndMoveAnimation : UnitAnimation
{
    public BossEndMoveAnimation() : base("BossEndMove", 0.5f)
    {
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        return Tilt(unit, deltaTime, 4f);
    }
}
