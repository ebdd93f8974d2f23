/// <summary>
/// Exposes this assembly's version as a "major.minor.build" string, read once when the class first
/// loads.
/// </summary>
public static class CurrentBundleVersion
{
	public static readonly string Version = typeof(CurrentBundleVersion).Assembly.GetName().Version.ToString(3);
}
