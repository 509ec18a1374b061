using System;
using UnityEngine;

/// <summary>
/// Receives the device's back button while registered with the BackButtonManager. OnPressCallback
/// returns true when it handled the press.
/// </summary>
public class BackButtonListener : MonoBehaviour
{
	public Func<bool> OnPressCallback;

	public void Register()
	{
		BackButtonManager.Instance.RegisterListener(this);
	}

	public void Unregister()
	{
		BackButtonManager.Instance.UnregisterListener(this);
	}

	void OnDestroy()
	{
		if (BackButtonManager.HasInstance)
		{
			BackButtonManager.Instance.UnregisterListener(this);
		}
	}
}
