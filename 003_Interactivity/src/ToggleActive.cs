using UnityEngine;

//		Used with UGUI button on click event to enable/disable GO
/// <summary>
/// 	Toggled Game Object's activeness for UGUI UnityEvent.
/// </summary>
public class ToggleActive : MonoBehaviour 
{
	public void ToggleGameObjectActive()
	{
		// Uses activeSelf, so it flips this object's own flag even while a parent is inactive.
		gameObject.SetActive(!gameObject.activeSelf);
	}
	
}
