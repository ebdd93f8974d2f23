/*
 * Shows a loading overlay between scenes. LoadLevel stores the target in static fields and adds
 * the Loading scene. Once a LoadingScreen starts, it registers itself as Instance, survives scene
 * changes and runs LoadAsync. LoadAsync fades, loads the target but holds it before activation,
 * activates it, and then destroys itself and Root. EndLoading is another ending that fades out and
 * destroys the overlay on request.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour
{
    public static LoadingScreen Instance;
    public GameObject Root;

    private AsyncOperation m_async;

    private static string s_levelToLoad;
    private static bool s_dontDestroy;

    public static void LoadLevel(string levelName)
    {        
        s_levelToLoad = levelName;
        s_dontDestroy = false;

        // Only CreationMap sets s_dontDestroy. This skips the fade-out and leaves LoadAsync
        // waiting in its last loop instead of destroying the overlay.
        if(levelName == "CreationMap")
        {
            s_dontDestroy = true;
        }

        Application.LoadLevelAdditive("Loading");
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Start()
    {
        Instance = this;

        // Keeps the overlay alive through the non-additive LoadLevelAsync below.
        DontDestroyOnLoad(this);
        StartCoroutine(LoadAsync());
    }
   
    private IEnumerator LoadAsync()
    {
        // Fade anim
        CameraFade.ShowFade(CameraFade.AnimationType.UnFade);
        yield return new WaitForSeconds(1f);

        // Load the new scene (pause it with allowSceneActivation)
        m_async = Application.LoadLevelAsync(s_levelToLoad);
        m_async.allowSceneActivation = false;

        // Unity stops progress at 0.9 while activation is off, so this waits only for the data to
        // finish loading.
        while (m_async.progress < 0.9f)
        { yield return null; }

        if(!s_dontDestroy)
            CameraFade.ShowFade(CameraFade.AnimationType.Fade);

        //Loads scene
        yield return new WaitForSeconds(0.5f);

        m_async.allowSceneActivation = true;
        
        //We're all done
        yield return new WaitForEndOfFrame();
        yield return null;

        //Wait for the scene to be done
        if(!m_async.isDone)
            yield return m_async;

        //Kill chained scene
        yield return new WaitForEndOfFrame();

        // Loops every frame while s_dontDestroy stays true; EndLoading can destroy the overlay
        // meanwhile.
        while(s_dontDestroy)
        {
            yield return new WaitForEndOfFrame();
        }

        Destroy(this.gameObject);
        Destroy(Root);
        Instance = null;
    }

    //Call coroutine 
    public IEnumerator EndLoading()
    {
        CameraFade.ShowFade(CameraFade.AnimationType.Fade);

        yield return new WaitForSeconds(0.5f);

        // Destroy
        Destroy(this.gameObject);
        Destroy(Root);

        CameraFade.ShowFade(CameraFade.AnimationType.UnFade);

        yield return new WaitForSeconds(0.5f);
        
        Instance = null;
    }
}
