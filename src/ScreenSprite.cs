using UnityEngine;

// A sprite of the fight's UI placed at a screen position (pixels), kept there whatever the camera does.
public class ScreenSprite : MonoBehaviour
{
	public Vector2 Position;

	void LateUpdate()
	{
		Camera camera = Camera.main;
		if (camera == null)
			return;
		Ray ray = camera.ScreenPointToRay(new Vector3(Position.x, Position.y, 0f));
		transform.position = ray.origin + ray.direction * 10f;
	}
}
