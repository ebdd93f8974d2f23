/// <summary>
/// A component of a boss that has a shooting to set up.
/// </summary>
public interface IShootBehavior
{
    IShoot GetHandler();
}
