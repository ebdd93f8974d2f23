/// <summary>
/// Empty marker interface: it declares no members for implementers to provide.
/// </summary>
public interface IBehaviorNodeParent
{
}
