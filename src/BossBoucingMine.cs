/*
 * Moves the object from its start position to EndPosition over 0.5 seconds, in a straight line
 * plus a sine hop up to 5 units high.
 */
using UnityEngine;

public class BossBoucingMine : MonoBehaviour 
{
	Vector3 _startPosition;
	public Vector3 EndPosition;
	float m_timer = 0f;
	float m_duration = 0.5f;

	// Use this for initialization
	void Start () 
	{
		_startPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (m_timer < m_duration)
		{
			m_timer += Time.deltaTime;
			float lerp = Mathf.Max(0, Mathf.Sin((m_timer / m_duration) * Mathf.PI));
			transform.position = _startPosition + Vector3.up * 5 * lerp + (EndPosition - _startPosition) * Mathf.Clamp01(m_timer / m_duration);
		}
	}
}
