using UnityEngine;

// The splash of paint left where a soldier blew up: it takes its team's colour, then fades and goes back to its pool.
public class DeadSplash : MonoBehaviour
{
	public float LifeTime = 2f;

	float m_timer;
	float m_scale;
	Color m_color;
	exSprite m_sprite;

	public void Initialize(Color color, float scale)
	{
		m_color = color;
		m_scale = scale;
		m_timer = 0f;
		transform.localScale = Vector3.one * scale;
		m_sprite = GetComponentInChildren<exSprite>();
		if (m_sprite != null)
			m_sprite.color = color;
	}

	void Update()
	{
		m_timer += Time.deltaTime;
		if (m_sprite != null)
			m_sprite.color = new Color(m_color.r, m_color.g, m_color.b, 1f - Mathf.Clamp01(m_timer / LifeTime));
		transform.localScale = Vector3.one * m_scale * (1f + 0.2f * Mathf.Clamp01(m_timer / LifeTime));
		if (m_timer < LifeTime)
			return;
		PoolObject pooled = GetComponent<PoolObject>();
		if (pooled != null)
			pooled.Despawn();
		else
			Destroy(gameObject);
	}
}
