using UnityEngine;

public class TutoLineDrawer : MonoBehaviour
{

	private int CurrentIndex = 0;
	private float WaitTimer = 0;

	public float WaitSecondAparition = 1f; 

	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{

		WaitTimer -= Time.deltaTime;
		if(WaitTimer > 0f)
			return;

		// Activates Line0, Line1 and so on, WaitSecondAparition seconds apart; once no child has
		// the next name, it looks again every frame.
		Transform child = transform.Find("Line" + CurrentIndex);
		if(child != null)
		{
			child.gameObject.SetActive(true);
			CurrentIndex++;

			WaitTimer = WaitSecondAparition;
		}
	}
}
