/*
 * Counts its delay down by each frame's time, then destroys the target once the delay reaches zero
 * or below.
 */
using UnityEngine;

// Destroys the GameObject after a delay.
public class AnimationDestroy : Animable.Animation
{
	float m_delay;

	public AnimationDestroy(float delay)
	{
		m_delay = delay;
	}

	public override bool Update(GameObject target, float deltaTime)
	{
		m_delay -= deltaTime;
		if (m_delay > 0f)
			return false;
		Object.Destroy(target);
		return true;
	}
}
