using UnityEngine;

// The mark of the battle UI over one of the player's squads: it follows the squad and shows its soldier count.
public class PlayerSquadUI : MonoBehaviour
{
	public Squad Squad;

	UILabel m_countLabel;

	void Start()
	{
		m_countLabel = GetComponentInChildren<UILabel>();
	}

	void LateUpdate()
	{
		if (Squad == null || Squad.Count == 0)
			return;
		transform.position = GameplayHelper.WorldToUIPosition(Squad.CenterOfMass);
		if (m_countLabel != null)
			m_countLabel.text = Squad.Count.ToString();
	}
}
