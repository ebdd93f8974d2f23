/*
 * Names the object after its start time and particle duration, then destroys it just before the
 * particles end.
 */
using UnityEngine;

public class Impact : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{		
		name = "Impact " + Time.time + " Duration " + particleSystem.duration; 
		Destroy(gameObject, particleSystem.duration - 0.1f);
	}		
}
