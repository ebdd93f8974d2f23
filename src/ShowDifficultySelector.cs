using UnityEngine;

// Button of an area that shows its difficulty choices.
public class ShowDifficultySelector : MonoBehaviour
{
	public GameObject Choices;

	public void Reset()
	{
		if (Choices != null)
			Choices.SetActive(false);
	}

	// On the attacked map the area is fought; on the player's own map its difficulty choices are shown.
	void OnClick()
	{
		AreaBehavior area = GetComponentInParent<AreaBehavior>();
		if (LevelAttack.Instance != null && area != null && !LevelAttack.ViewOnlyMode)
			LevelAttack.Instance.AttackArea(area);
		else if (Choices != null)
			Choices.SetActive(!Choices.activeSelf);
	}
}
