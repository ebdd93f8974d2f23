/// <summary>
/// Marker interface with no members for implementing types to supply.
/// </summary>
public interface IInableBehavior
{
}
