// Stand-in for Unity's Handheld (UnityEngine): no video player here, the movie request is only logged.
namespace UnityEngine;

public static class Handheld
{
	public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
	{
		Debug.Log("[Handheld] full screen movie " + path + " (not played)");
		return true;
	}
}
