using UnityEngine;

public class EmptySceneControler : MonoBehaviour {
	
	public static string SceneToLoad;
	private float m_waitTimer = 1.0f;
	
	// Use this for initialization
	private void Start () {
		Resources.UnloadUnusedAssets();
	}
	
	// Update is called once per frame
	private void Update () {
		
		// Counts down from one second, so SceneToLoad must be set before this scene starts.
		m_waitTimer -= Time.deltaTime;
		
		if(m_waitTimer < 0)
		{
			Application.LoadLevel(SceneToLoad);
		}
	}
}
