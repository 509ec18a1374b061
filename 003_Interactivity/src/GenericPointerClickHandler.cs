/*
 * Forwards pointer clicks to a callback set at run time and accepts raycast hits only while its
 * GameObject is active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class GenericPointerClickHandler : MonoBehaviour, IPointerClickHandler, ICanvasRaycastFilter
{

    private Action _onClick;

    public void SetOnClickHandler(Action onClick)
    {
        _onClick = onClick;
    }

	public void OnPointerClick(PointerEventData eventData)
	{
        // Clicks before SetOnClickHandler is called, or after it is given null, are ignored.
        if (_onClick != null)
        {
            _onClick();
        }
	}

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        return gameObject.activeInHierarchy;
    }
}
