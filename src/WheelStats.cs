/// <summary>
/// What the wheels of a boss are doing: cruising, rushing at the player or braking.
/// </summary>
public enum WheelStats
{
    Move,
    Rush,
    Break
}
