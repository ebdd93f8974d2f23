using UnityEngine;

// A coin (or XP) dropped in a fight or out of the scoring chest: it jumps, falls and is picked after TimeAlive or on a tap.
public class Piece : MonoBehaviour
{
	public bool StraightFall;
	public bool IsPillagingPiece;
	public float TimeAlive = 2f;
	public float MinPower = -30f;
	public float MaxPower = 30f;
	public float Gravity = -600f;

	Vector3 m_speed;
	float m_timer;
	bool m_collected;

	void Start()
	{
		m_speed = StraightFall ? Vector3.zero : new Vector3(Random.Range(MinPower, MaxPower) * 10f, Random.Range(200f, 400f), 0f);
	}

	void Update()
	{
		m_timer += Time.deltaTime;
		m_speed.y += Gravity * Time.deltaTime;
		transform.localPosition += m_speed * Time.deltaTime;
		if (m_timer >= TimeAlive)
			ClickPiece();
	}

	public void ClickPiece()
	{
		if (m_collected)
			return;
		m_collected = true;
		if (IsPillagingPiece && ClassicGameplay.Instance != null)
			ClassicGameplay.Instance.PiecesWon++;
		AudioController.Play("Gui_Pickup_GoldCoins");
		Destroy(gameObject);
	}
}
