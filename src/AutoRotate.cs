using UnityEngine;

// Turns the boss preview around its vertical axis: an impulse spins it (degrees a frame), the spin slows down, and a drag offsets it.
public class AutoRotate : MonoBehaviour
{
	public float Damping = 2f;

	private float m_rotoSpeed;
	private bool m_playing;

	public void Play() { m_playing = true; }

	public void Stop()
	{
		m_playing = false;
		m_rotoSpeed = 0f;
	}

	public void SetImpuls(float impuls) { m_rotoSpeed = impuls; }

	public void SetOffset(float offset) { transform.Rotate(0f, offset, 0f); }

	public float GetRotoSpeed() { return m_rotoSpeed; }

	void Update()
	{
		if (!m_playing)
			return;
		transform.Rotate(0f, m_rotoSpeed, 0f);
		m_rotoSpeed = Mathf.Lerp(m_rotoSpeed, 0f, Damping * Time.deltaTime);
	}
}
