/// <summary>
/// Four directions named by side: down, left, right, up.
/// </summary>
public enum DirectionCollider
{
    Down,
    Left,
    Right,
    Up
}
