using UnityEngine;

// Destroys its object TimeToLive_s seconds after it starts.
public class DestroyDelay : MonoBehaviour
{
	public float TimeToLive_s = 1f;

	float m_timer;

	void Update()
	{
		m_timer += Time.deltaTime;
		if (m_timer >= TimeToLive_s)
			Destroy(gameObject);
	}
}
