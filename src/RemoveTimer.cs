using UnityEngine;

// Destroys its object once Timer seconds have passed (a new Timer starts the count again).
public class RemoveTimer : MonoBehaviour
{
	public float Timer = 1f;

	void Update()
	{
		Timer -= Time.deltaTime;
		if (Timer <= 0f)
			Destroy(gameObject);
	}
}
