using UnityEngine;

// The mark on the ground where the player sent his squad: shown by Enable, hidden after a while or by Disable.
public class TargetScript : MonoBehaviour
{
	public float ShowDuration = 1f;

	float m_timer;

	public void Enable()
	{
		foreach (Transform child in transform)
			child.gameObject.SetActive(true);
	}

	public void Disable()
	{
		foreach (Transform child in transform)
			child.gameObject.SetActive(false);
	}

	public void ResetTimer()
	{
		m_timer = ShowDuration;
	}

	void Update()
	{
		if (m_timer <= 0f)
			return;
		m_timer -= Time.deltaTime;
		if (m_timer <= 0f)
			Disable();
	}
}
