using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
///  Application launch scene. It loads all other scenes' main gameobject additively and sets their activeness.
/// </summary>
public class SceneDependencyLoader : MonoBehaviour
{
	public List<string> Scenes;
	public Dictionary<string, GameObject> Loaded;
	public bool EditorOnly;
	public bool StartActive;
	
	/// <summary>
	/// With EditorOnly set, nothing is loaded and Scenes stays full.
	/// </summary>
	protected IEnumerator LoadSceneDependency(string sceneName)
	{
		bool sceneExists = true;
		if (EditorOnly)
		{
			sceneExists = false;
		}
		
		if (!sceneExists) {
			yield break;
		}

		AsyncOperation async = Application.LoadLevelAdditiveAsync(sceneName);
		
		yield return async;
		
		// The root object must be named exactly like the scene. Otherwise the scene stays in
		// Scenes and AllScenesLoaded never becomes true.
		GameObject go = GameObject.Find(sceneName);
		if (go != null)
		{
			Loaded[sceneName] = go;
			// This runs after the yield, so after Awake has finished iterating Scenes.
			Scenes.Remove(sceneName);
			
			SetSceneActive(sceneName, StartActive);
		}
	}
	
	private void Awake()
	{
		if (Scenes != null)
		{
			Loaded = new Dictionary<string, GameObject>();
			foreach (string sceneName in Scenes)
			{
				StartCoroutine(LoadSceneDependency(sceneName));
			}
		}
	}


	// public as other processes may want to get access to a particular screen.
	public GameObject GetScene(string sceneName)
	{
		// Throws KeyNotFoundException for a scene that has not loaded yet.
		return Loaded[sceneName];
	}
	
	
	/// <summary>
	/// Returns true when no scenes remain to be loaded.
	/// </summary>
	public bool AllScenesLoaded()
	{
		return Scenes.Count == 0;
	}
	
	
	public void SetSceneActive(string name, bool bActive)
	{
		GameObject go = Loaded[name];
		// Only the first child is toggled. The root stays active, so the lookup by name keeps
		// finding it.
		Transform child = go.transform.GetChild(0);
		
		child.gameObject.SetActive(bActive);
	}
	
	public void SetScenesActive(bool bActive)
	{
		foreach (var kvp in Loaded)
		{
			SetSceneActive(kvp.Key, bActive);			
		}
	}
	
	public void OnDestroy()
	{
		foreach(GameObject go in Loaded.Values)
		{
			Destroy (go);
		}
		Loaded.Clear ();		
	}
}
