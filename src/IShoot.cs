/// <summary>
/// The shooting of a boss part, set up with the boss it belongs to.
/// </summary>
public interface IShoot
{
    void Initialize(Boss boss, BossMonoBehavior bossMonoBehavior);
}
