/*
 * Explosion effect that optionally queues a camera shake, destroys its object after one second,
 * and meanwhile keeps spawning small explosions around itself from a pool.
 */
using UnityEngine;


public class TankExplosion : MonoBehaviour
{
	public GameObject LittleExplosion;
	public float WaitTime = 0.3f;
	public bool CameraShake = true;
	
	public int      MinSplashCount = 1;
	public int      MaxSpashCount = 2;
	public bool     EnableSplash = true;

	// Use this for initialization
	void Start ()
	{
		if (this.CameraShake == true)
		{
			BehaviorTree behaviorTree = new BehaviorTree(null, 0.016f);
			CameraShake cameraShake = new CameraShake(0.3f, 2);
			behaviorTree.AddChild(cameraShake);
			AIManager.Instance.AddBehaviorTree(behaviorTree);
		}
		
		Destroy(gameObject, 1);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (EnableSplash == false)
			return;

		WaitTime -= Time.deltaTime;
		
		if (WaitTime <= 0)
		{
			WaitTime = Random.Range(0, 0.02f);
			
			// Integer Random.Range excludes the maximum, so the defaults 1 and 2 always spawn one.
			int spawnCount = Random.Range(MinSplashCount, MaxSpashCount);
			
			for (int i = 0; i < spawnCount; ++i)
			{
				float theta = Random.Range(0, 2 * Mathf.PI);
				// r is 3, 4 or 5; the ring is centered 2.5 off on x and z and flattened to y 0.
				float r = Random.Range(3, 6);
				Vector3 position = transform.position + new Vector3(Mathf.Cos(theta) * r + 2.5f, 0, Mathf.Sin(theta) * r + 2.5f);
				position.y = 0;
				GameObject go = PoolManager.Spawn(LittleExplosion, position, Quaternion.identity);
			}
		}
	}
}
