using UnityEngine;

public class TargetTurretMonoBehavior : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		Initialize();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void Initialize()
	{
		// Speed 0 holds the "Timer" clip frozen at 31 seconds.
		animation["Timer"].time = 31;
		animation["Timer"].speed = 0;
		animation.Play("Timer");
	}
}
