/// <summary>
/// Orders units by squared distance from StartPosition, nearest first.
/// </summary>
internal class UnitDistanceComparer : System.Collections.Generic.IComparer<Unit>
{
    public UnityEngine.Vector3 StartPosition;

    public int Compare(Unit x, Unit y)
    {
        float distance1 = (x.Position - StartPosition).sqrMagnitude;
        float distance2 = (y.Position - StartPosition).sqrMagnitude;

        return distance1.CompareTo(distance2);
    }
}
