/*
 * Keeps the colour and Alpha of a full-screen fade on one object, created on first use and kept
 * across scene loads. StartAlphaFade sets the start and end values and enables the component.
 * Update waits out the delay, interpolates Alpha over the duration, then disables itself and runs
 * the completion callback once. SetBlackScreen stops any fade and leaves the screen fully covered.
 */
using System;
using System.Collections;
using UnityEngine;

// Full-screen colour drawn over every camera, faded in and out between scenes.
public class CameraFade : MonoBehaviour
{
	public enum AnimationType
	{
		Fade,
		UnFade,
		LavaMicro,
		RainMicro,
	}

	public const float FadeDuration = 0.5f;

	static CameraFade s_instance;

	public Color FadeColor = Color.black;
	public float Alpha;

	float m_from;
	float m_to;
	float m_duration;
	float m_delay;
	float m_timer;
	Action m_onComplete;

	static CameraFade Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("CameraFade");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<CameraFade>();
			}
			return s_instance;
		}
	}

	// isFadeIn: from the colour to the scene; otherwise from the scene to the colour.
	public static void StartAlphaFade(Color color, bool isFadeIn, float duration, float delay = 0f, Action onComplete = null)
	{
		CameraFade fade = Instance;
		fade.FadeColor = color;
		fade.m_from = isFadeIn ? 1f : 0f;
		fade.m_to = isFadeIn ? 0f : 1f;
		// The floor stops a zero duration from dividing by zero in Update; such a fade ends on the
		// first frame after the delay.
		fade.m_duration = Mathf.Max(duration, 0.0001f);
		fade.m_delay = delay;
		fade.m_timer = 0f;
		fade.m_onComplete = onComplete;
		// With a delay, the current Alpha is kept until the delay ends, so the screen doesn't jump
		// early.
		if (delay <= 0f)
			fade.Alpha = fade.m_from;
		fade.enabled = true;
	}

	public static void SetBlackScreen()
	{
		CameraFade fade = Instance;
		fade.FadeColor = Color.black;
		fade.Alpha = 1f;
		fade.m_onComplete = null;
		fade.enabled = false;
	}

	public static void ShowFade(AnimationType type)
	{
		// Only Fade covers the screen; UnFade, LavaMicro and RainMicro all clear it.
		StartAlphaFade(Color.black, type != AnimationType.Fade, FadeDuration);
	}

	public static IEnumerator ShowFadeE(AnimationType type)
	{
		ShowFade(type);
		yield return new WaitForSeconds(FadeDuration);
	}

	void Update()
	{
		m_timer += Time.deltaTime;
		if (m_timer < m_delay)
			return;
		// With delay 0.2 and duration 0.5, at 0.45 s t is 0.5, so a fade-in gives Alpha 0.5.
		float t = Mathf.Clamp01((m_timer - m_delay) / m_duration);
		Alpha = Mathf.Lerp(m_from, m_to, t);
		if (t >= 1f)
		{
			enabled = false;
			// The callback is cleared before it is called, so a callback that starts a new fade
			// keeps its own new callback.
			Action done = m_onComplete;
			m_onComplete = null;
			if (done != null)
				done();
		}
	}
}
