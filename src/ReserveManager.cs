using UnityEngine;

// Holds the reserve gauge elements of the battle UI ("Reserve2" and its parts) and shows or hides them.
public class ReserveManager : MonoBehaviour
{
	public void ActiveReserve(bool active)
	{
		foreach (Transform child in transform)
			child.gameObject.SetActive(active);
	}
}
