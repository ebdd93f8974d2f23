using UnityEngine;

// A shadow on the ground under a flying or jumping part: it follows its parent on the ground.
public class ShadowBehavior : MonoBehaviour
{
	public GameObject ParentToFollow;

	void LateUpdate()
	{
		if (ParentToFollow == null)
			return;
		Vector3 position = ParentToFollow.transform.position;
		transform.position = new Vector3(position.x, 0.05f, position.z);
	}
}
