/*
 * Stretches the RectTransform to fill its parent at unit scale with no offset, then removes this
 * component at once in Awake.
 */
using UnityEngine;
using dalnevex.soccer;

public class GenUIRectTransformFixup : MonoBehaviour 
{
	
	
	private void Awake()
	{
		this.RectTransform().anchoredPosition3D = Vector3.zero;
		this.RectTransform().localScale = Vector3.one;
		this.RectTransform().anchorMin = Vector2.zero;
		this.RectTransform().anchorMax = Vector2.one;
		this.RectTransform().sizeDelta = Vector2.zero;
		DestroyImmediate(this);
	}
	
	
	
	private void Update()
	{
		
	}
	
	
	
}
