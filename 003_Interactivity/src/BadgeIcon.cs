using UnityEngine;

/// <summary>
/// A notification badge on a button; Set shows or hides it.
/// </summary>
public class BadgeIcon : MonoBehaviour
{
	public void Set(bool visible)
	{
		gameObject.SetActive(visible);
	}
}
