using UnityEngine;

/// <summary>
/// Does nothing: Start only calls an empty Initialize.
/// </summary>
public class TargetCanonMonoBehavior : MonoBehaviour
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
	}
}
