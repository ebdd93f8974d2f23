/*
 * Loads Unity scenes additively and tracks them by name. Each scene must contain an active
 * GameObject called its name plus "Root". LoadScene loads and activates in one coroutine.
 * PreloadScene starts a load held before activation, and FinishLoadingScene later releases it and
 * activates the root and its direct children. One LoadingCallback field serves both paths, so the
 * callback from the most recent call is the one invoked. A missing root throws SceneLoadException
 * inside the coroutine, which stops it before any callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneManager : MonoBehaviour, ISceneManager
{
	public class SceneLoadException : Exception
	{
		private readonly String m_sceneName;

		public SceneLoadException(String message, String sceneName) : base(message)
		{
			m_sceneName = sceneName;
		}

		public String SceneName { get { return m_sceneName; } }
	}

	public delegate void LoadingEndAction();
	
	public const string EVT_SCENE_LOADED = "com.pelnerix.unity.framework.scene.SceneManager.EVT_SCENE_LOADED";

	private LoadingEndAction LoadingCallback;
	private readonly Dictionary<string, GameObject> m_loadedScenes = new Dictionary<string, GameObject>();
	/// <summary>
	/// Holds preloaded operations for FinishLoadingScene. Preloading the same name twice throws
	/// from Dictionary.Add.
	/// </summary>
	private readonly Dictionary<string, AsyncOperation> m_loadingScenesDico = new Dictionary<string, AsyncOperation>();
    /// <summary>
    /// Names whose load is in progress; PreloadScene adds to it too, so LoadScene refuses a
    /// preloaded name until FinishLoadingScene completes.
    /// </summary>
    private readonly HashSet<string> m_loadingScenes = new HashSet<string>();

    public static bool ForcedAwake = true;
    public void Start()
    {
        // With depth 1, this activates the manager's own direct children and then the manager
        // itself.
        if(ForcedAwake)
            Activate(this.transform, 1);
    }

	public void LoadScene(string sceneName)
	{
		LoadScene(sceneName, null);
    }

	public void LoadScene(string sceneName, LoadingEndAction callback)
	{
		if (m_loadingScenes.Contains(sceneName))
		{
			throw new ArgumentException("Unable to load scene " + sceneName + ": already loading");
        }


        StartCoroutine(LoadSceneCoroutine(sceneName));
		// The coroutine yields at the load operation before this runs, so the callback is set
		// before the coroutine can call it.
		LoadingCallback = callback;
	}

	public void ActiveLoadedScene(string sceneName)
	{
		// GameObject.Find only finds active objects, so an inactive or missing root makes this
		// throw.
		Activate(GameObject.Find(sceneName + "Root").transform,1);
	}

	public void PreloadScene(string sceneName)
	{
        PreLoadSceneinternal(sceneName);
	}

	public void FinishLoadingScene(string sceneName, LoadingEndAction callback)
	{
		StartCoroutine(FinishLoadSceneCoroutine(sceneName));
		LoadingCallback = callback;
	}

	public void UnloadScene(string sceneName)
	{
		Destroy(GameObject.Find(sceneName + "Root"));
    }

    IEnumerator LoadSceneCoroutine(string sceneName)
    {
        m_loadingScenes.Add(sceneName);

        Application.backgroundLoadingPriority = ThreadPriority.Low;
        AsyncOperation loadLevelOperation = Application.LoadLevelAdditiveAsync(sceneName);
        loadLevelOperation.priority = (int)0;

        loadLevelOperation.allowSceneActivation = false;
        loadLevelOperation.allowSceneActivation = true;




        // Resumes once the scene is loaded and activated, so its root can then be found by name.
        yield return loadLevelOperation;

		GameObject sceneRoot = GameObject.Find(sceneName + "Root");
		if (sceneRoot == null)
		{
			// The name is removed before throwing, so a later retry is not blocked.
			m_loadingScenes.Remove(sceneName);
			throw new SceneLoadException("Scene root not found", sceneName);
		}

		m_loadingScenes.Remove(sceneName);

		if (LoadingCallback != null)
			LoadingCallback();
    }

	void PreLoadSceneinternal(string sceneName)
	{ 
		m_loadingScenes.Add(sceneName);

		Application.backgroundLoadingPriority = ThreadPriority.Low;
		AsyncOperation loadLevelOperation = Application.LoadLevelAdditiveAsync(sceneName);
		loadLevelOperation.priority = (int)0;
		// Held at 0.9 progress until FinishLoadingScene turns activation on.
		loadLevelOperation.allowSceneActivation = false;
		
		m_loadingScenesDico.Add(sceneName,loadLevelOperation);
	}

	IEnumerator FinishLoadSceneCoroutine(string sceneName)
	{
       // Throws KeyNotFoundException if PreloadScene was not called first for this name.
       AsyncOperation loadLevelOperation = m_loadingScenesDico[sceneName];    

		loadLevelOperation.allowSceneActivation = true;
		
        yield return loadLevelOperation;

        GameObject sceneRoot = GameObject.Find(sceneName + "Root");
		if (sceneRoot == null)
		{
			m_loadingScenes.Remove(sceneName);
			throw new SceneLoadException("Scene root not found", sceneName);
		}

		m_loadingScenes.Remove(sceneName);

		Activate(sceneRoot.transform,1);
		

        if (LoadingCallback != null)
			LoadingCallback();
    }

	/// <summary>
	/// Recursively activates children down to DeepActivation levels before the node itself. With 1,
	/// each direct child and then the node are activated, and grandchildren keep their own state.
	/// </summary>
	void Activate(Transform transform, int DeepActivation)
    {

		if(DeepActivation > 0)
		{
			foreach (Transform child in transform)
			{
				Activate(child, DeepActivation - 1);
			}
		}
        transform.gameObject.SetActive(true);
    }
}
