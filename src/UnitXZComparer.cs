/// <summary>
/// Orders units by the dot product of their XZ position with Direction, ignoring height, lowest
/// first.
/// </summary>
internal class UnitXZComparer : System.Collections.Generic.IComparer<Unit>
{
    public UnityEngine.Vector3 Direction;

    public int Compare(Unit x, Unit y)
    {
        return (Direction.x * x.Position.x + Direction.z * x.Position.z).CompareTo(Direction.x * y.Position.x + Direction.z * y.Position.z);
    }
}
