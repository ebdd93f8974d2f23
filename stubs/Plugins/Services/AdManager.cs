// Stand-in for the game's wrapper over video-ad providers: a video is always ready, and showing it reports it watched to
// the end, as a provider does, on a later frame.
using System;
using UnityEngine;

public class AdManager
{
	public static AdManager Instance { get; } = new AdManager();

	string[] m_providers = { "standin" };
	int m_current;
	Action m_onStarted, m_onEnded;
	Action<string> m_onFinished;

	public string CurrentProvider => m_providers[m_current];

	public void InitializeAdProviders()
	{
		m_current = 0;
		Debug.Log("[Ads] providers initialized: " + string.Join(",", m_providers));
	}

	public void SwitchCurrentAdProvider()
	{
		m_current = (m_current + 1) % m_providers.Length;
	}

	public void PrepareAd(Action onAvailable)
	{
		onAvailable?.Invoke();
	}

	public void CancelPrepareAd()
	{
		m_onStarted = m_onEnded = null;
		m_onFinished = null;
	}

	public void InitEvents(Action onStarted, Action onEnded, Action<string> onFinished)
	{
		m_onStarted = onStarted;
		m_onEnded = onEnded;
		m_onFinished = onFinished;
	}

	public bool IsAdAvailable() => true;

	public void ShowVideoAd()
	{
		Debug.Log("[Ads] video shown and watched to the end (" + CurrentProvider + ")");
		Action ended = m_onEnded;
		Action<string> finished = m_onFinished;
		string provider = CurrentProvider;
		m_onStarted?.Invoke();
		AdEnd.Later(() =>
		{
			finished?.Invoke(provider);
			ended?.Invoke();
		});
	}
}

// The provider's report of a video's end, on the frame after the video shows.
class AdEnd : MonoBehaviour
{
	Action m_report;

	internal static void Later(Action report)
	{
		GameObject go = new GameObject("AdEnd");
		DontDestroyOnLoad(go);
		go.AddComponent<AdEnd>().m_report = report;
	}

	void Update()
	{
		m_report();
		Destroy(gameObject);
	}
}
