using UnityEngine;

// The mark of the battle UI that points at an enemy squad from the edge of the screen while it is out of sight.
public class Warning : MonoBehaviour
{
	const float ScreenMargin = 0.06f;

	public UISprite FrontSprite;
	public Squad Squad;

	public void Initialize()
	{
		UpdatePosition();
	}

	void Update()
	{
		if (Squad == null || Squad.Count == 0)
		{
			Destroy(gameObject);
			return;
		}
		UpdatePosition();
	}

	void UpdatePosition()
	{
		Vector3 viewport = Camera.main.WorldToViewportPoint(Squad.CenterOfMass);
		bool onScreen = viewport.x > 0f && viewport.x < 1f && viewport.y > 0f && viewport.y < 1f;
		foreach (Transform child in transform)
			child.gameObject.SetActive(!onScreen);
		viewport.x = Mathf.Clamp(viewport.x, ScreenMargin, 1f - ScreenMargin);
		viewport.y = Mathf.Clamp(viewport.y, ScreenMargin, 1f - ScreenMargin);
		viewport.z = 0f;
		transform.position = UI.Instance.CameraUI.ViewportToWorldPoint(viewport);
	}
}
