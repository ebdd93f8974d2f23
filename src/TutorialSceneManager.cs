using UnityEngine;

public class TutorialSceneManager : MonoBehaviour {
    void Start()
    {
        // Loads Login additively, so the tutorial scene's objects stay loaded.
        Application.LoadLevelAdditive("Login");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
