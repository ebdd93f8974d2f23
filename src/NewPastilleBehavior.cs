using UnityEngine;

// The "new" badge put on a menu button (collection, achievements, debrief).
public class NewPastilleBehavior : MonoBehaviour
{
	public GameObject Icon;
	public UISprite NewSprite;

	public void SetIconRotation(Quaternion rotation)
	{
		(Icon != null ? Icon.transform : transform).localRotation = rotation;
	}

	public void setNewIcon()
	{
		if (NewSprite != null)
			NewSprite.spriteName = "Pastille_New";
		gameObject.SetActive(true);
	}
}
