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

	void OnClick()
	{
		if (Choices != null)
			Choices.SetActive(!Choices.activeSelf);
	}
}
