using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands the back button (Escape) to the last registered listener; when there is none, or it does
/// not handle the press, the current screen gets it.
/// </summary>
public class BackButtonManager : MonoBehaviour
{
	private static BackButtonManager _instance;
	private readonly List<BackButtonListener> listeners = new List<BackButtonListener>();

	public static bool HasInstance { get { return _instance != null; } }

	public static BackButtonManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("BackButtonManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<BackButtonManager>();
			}
			return _instance;
		}
	}

	public void RegisterListener(BackButtonListener listener)
	{
		listeners.Remove(listener);
		listeners.Add(listener);
	}

	public void UnregisterListener(BackButtonListener listener)
	{
		listeners.Remove(listener);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackButtonPressed();
		}
	}

	void BackButtonPressed()
	{
		BackButtonListener top = listeners.Count > 0 ? listeners[listeners.Count - 1] : null;
		if (top != null && top.OnPressCallback != null && top.OnPressCallback())
		{
			return;
		}
		if (ScreenManager.Instance != null)
		{
			ScreenManager.Instance.BackButtonSelected();
		}
	}
}
