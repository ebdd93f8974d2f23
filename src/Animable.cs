using System.Collections.Generic;
using UnityEngine;

// Runs small code animations (colour lerp, delayed destroy...) on its GameObject.
public class Animable : MonoBehaviour
{
	public abstract class Animation
	{
		// Returns true when the animation is over.
		public abstract bool Update(GameObject target, float deltaTime);
	}

	readonly List<Animation> m_animations = new List<Animation>();

	public static void AddAnimation(GameObject target, Animation animation)
	{
		Animable animable = target.GetComponent<Animable>();
		if (animable == null)
			animable = target.AddComponent<Animable>();
		animable.m_animations.Add(animation);
	}

	void Update()
	{
		for (int i = m_animations.Count - 1; i >= 0; --i)
		{
			if (i < m_animations.Count && m_animations[i].Update(gameObject, Time.deltaTime))
				m_animations.RemoveAt(i);
		}
	}
}
