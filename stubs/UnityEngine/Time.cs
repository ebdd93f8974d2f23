// Stand-in for Unity's Time (UnityEngine): frame timing advanced by Engine.Step; realtimeSinceStartup sums unscaled frame times.
namespace UnityEngine;

public static class Time
{
	public static float deltaTime { get; internal set; }
	public static float unscaledDeltaTime { get; private set; }
	public static float time { get; private set; }
	public static float timeScale { get; set; } = 1f;
	/// <summary>
	/// A fixed internal constant here, while Unity exposes fixedDeltaTime as a settable public
	/// property.
	/// </summary>
	internal const float fixedDeltaTime = 0.02f;
	public static int frameCount { get; private set; }
	public static float realtimeSinceStartup { get; private set; }
	public static float timeSinceLevelLoad => time - levelStart;
	internal static float levelStart;

	internal static void BeginFrame(float dt)
	{
		unscaledDeltaTime = dt;
		deltaTime = dt * timeScale;
		time += deltaTime;
		realtimeSinceStartup += dt;
		frameCount++;
	}

	internal static void Reset()
	{
		deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = levelStart = 0f;
		timeScale = 1f; frameCount = 0;
	}
}
