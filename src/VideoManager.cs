/*
 * On Start, unless the tutorial skip is enabled, plays the intro movie full screen and records
 * trailer start and end with Analytics. It then fades in from black, spawns the loading prefab
 * from Resources, and loads the tutorial scene asynchronously.
 */
using System;
using System.Collections;
using UnityEngine;

public class VideoManager : MonoBehaviour
{
	public static string VideoPath = "intro.mp4";

	public void Awake()
	{
	}

	private void Start()
	{
		if (!TutoSkip.SkipEnabled)
		{
			PlayIntro();
		}
	}

	public void PlayIntro()
	{
		StartCoroutine(PlayVideo());
	}

	private IEnumerator PlayVideo()
	{
		// The movie plays with hidden controls and keeps its aspect ratio inside a black frame.
		Handheld.PlayFullScreenMovie(VideoPath, Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
        Analytics.Instance.TrailerStart();
		yield return new WaitForSeconds(0.25f);
		yield return new WaitForEndOfFrame();
        Analytics.Instance.TrailerEnd();
		CameraFade.SetBlackScreen();
		CameraFade.StartAlphaFade(Color.black, true, 1f, 0f, null);
		GameObject go = UnityEngine.Object.Instantiate(Resources.Load("RootLoading")) as GameObject;
		RootLoading loading = go.GetComponent<RootLoading>();
		// Leaves a second for the fade and the loading screen before the scene load starts.
		yield return new WaitForSeconds(1f);
		AsyncOperation async = Application.LoadLevelAsync("scene_tuto_micro");
		yield return async;
	}
}
