using UnityEngine;

// A collection card dropped in a fight, or shown out of the scoring chest (ScoreCard); it shows its rarity then goes.
public class InGameCollectionCard : MonoBehaviour
{
	public CollectionRarity Rarity;
	public float TimeAlive = 2f;
	public bool ScoreCard;
	public UISprite Visual;

	float m_timer;

	void Start()
	{
		if (Visual != null)
			Visual.spriteName = "Collection_Card_" + Rarity;
	}

	void Update()
	{
		m_timer += Time.deltaTime;
		if (!ScoreCard && m_timer >= TimeAlive)
			Destroy(gameObject);
	}
}
