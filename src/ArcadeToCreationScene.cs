// Result of the last arcade fight, read when the creation map comes back.
public static class ArcadeToCreationScene
{
	public static bool Win;
}
