/*
 * Fades the material colour from its value at the first update to the given colour over the
 * duration.
 */
using UnityEngine;

// Lerps the colour of the GameObject's material to a colour.
public class AnimationLerpColor : Animable.Animation
{
	Color m_to;
	Color m_from;
	float m_duration;
	float m_timer;
	bool m_started;

	public AnimationLerpColor(Color to, float duration)
	{
		m_to = to;
		// A zero or negative duration becomes 0.0001, so the first update clamps t to 1 and
		// finishes.
		m_duration = Mathf.Max(duration, 0.0001f);
	}

	public override bool Update(GameObject target, float deltaTime)
	{
		Renderer renderer = target.renderer;
		if (renderer == null)
			return true;
		if (!m_started)
		{
			m_from = renderer.material.color;
			m_started = true;
		}
		m_timer += deltaTime;
		float t = Mathf.Clamp01(m_timer / m_duration);
		renderer.material.color = Color.Lerp(m_from, m_to, t);
		return t >= 1f;
	}
}
