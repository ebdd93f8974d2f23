/*
 * Restores a pooled explosion's scale, captured in Awake, and resets its SpriteColorSwitcher
 * whenever the PoolObject despawns it, so reuse starts fresh.
 */
using UnityEngine;

public class LittleExplosion : MonoBehaviour {
	private Vector3 _baseScale;
	// Use this for initialization
	void Awake () 
	{
		_baseScale = transform.localScale;
	}
	public void Start()
	{
		if(GetComponent<PoolObject>() != null)
		{
			GetComponent<PoolObject>().Despawned += Clean;
		}
	}
	
	private void Clean(object sender , System.EventArgs e)
	{
		transform.localScale = _baseScale;
		SpriteColorSwitcher sc = GetComponent<SpriteColorSwitcher>();
		if(sc != null)
		{
			sc.Reset();
		}
	}

}
