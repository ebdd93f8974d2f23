using UnityEngine;

// The bubble over a beaten enemy leader: the player taps it to capture the leader, and the leader's whole squad dies.
// It stays while the leader is kept under fire (ResetTimer) and goes when the leader gets up (Stop).
public class PrisonnerSoldier : MonoBehaviour
{
	public Squad Squad;

	float m_timeLeft = 1f;
	bool m_captured;

	public void ResetTimer()
	{
		m_timeLeft = 1f;
	}

	public void ClickPrisonner()
	{
		if (m_captured || Squad == null)
			return;
		m_captured = true;
		Squad.KillSquad = true;
		AudioController.Play("Gui_BubbleCaptureLeader_Capture");
		Destroy(gameObject);
	}

	public void Stop()
	{
		Destroy(gameObject);
	}

	void Update()
	{
		m_timeLeft -= Time.deltaTime;
		transform.localScale = Vector3.one * (0.8f + 0.2f * Mathf.Clamp01(m_timeLeft));
		if (Squad != null && Squad.Count > 0)
			transform.position = GameplayHelper.WorldToUIPosition(Squad.LeaderPosition);
	}
}
