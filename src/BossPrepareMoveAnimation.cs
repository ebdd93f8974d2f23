/// <summary>
/// The boss rears back as it starts moving.
/// </summary>
public class BossPrepareMoveAnimation : UnitAnimation
{
    public BossPrepareMoveAnimation() : base("BossPrepareMove", 0.5f)
    {
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        return Tilt(unit, deltaTime, -5f);
    }
}
