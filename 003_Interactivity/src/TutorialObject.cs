/// \file TutorialObject.cs
/// This file contains the TutorialObject class that is attached to things in the 
/// scene that we want to use as tutorial objects. 
///-----------------------------------------------------------------------------
using System;
using System.Collections.Generic;
using ZendaTro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;


/// This class is attached to any object in the scene that we'd like to reference in the tutorial table.
///---------------------------
public class TutorialObject : MonoBehaviour,
IPointerClickHandler
{
	/// <summary>
	/// Objects with no name all share this UID, so they cannot be told apart.
	/// </summary>
	const int DEFAULT_UID   = 0;
	static List<int> _uidList = new List<int>();

	[SerializeField]	private string objectName;
	[SerializeField]	private UnityEvent onEnableCallback;

	public Action<PointerEventData> onClickHandler;
	
	void OnEnable()
	{
		if(onEnableCallback != null)
		{
			onEnableCallback.Invoke();
		}
	}
	
	public int UID
	{
		get
		{
			// string.GetHashCode is not guaranteed stable across runtimes, so UIDs should only be
			// compared within one run.
			return string.IsNullOrEmpty(objectName) ? TutorialObject.DEFAULT_UID : objectName.GetHashCode();
		}
	}
	
	/// <summary>
	/// Unity calls Reset when the component is added in the editor; it fills the name from the
	/// GameObject only if empty.
	/// </summary>
	void Reset()
	{
		if(string.IsNullOrEmpty(objectName))
		{
			objectName = gameObject.name;
		}
	}
	
	/// Do a fake click operation on this object.  
	/// Normally this is used by the tutorial system, perhaps to do a mouseover, pause, and then click.
	///---------------------------
	public void DoFakeClick()
	{
		Button button = GetComponent<Button>();
		// Only a Button on the same GameObject is clicked; otherwise nothing happens.
		if(button)
		{
			button.onClick.Invoke();
			return;
		}
	}

	public virtual void OnPointerClick(PointerEventData eventData)
	{
		if (onClickHandler != null)
		{
			onClickHandler.Invoke(eventData);
		}
	}
	
	///Allows easy interface to set text on one of these objects. 
	///---------------------------
	public void SetText(string text)
	{
		// Only a TextMeshProUGUI on this same object receives the text.
		TextMeshProUGUI textUi = GetComponent<TextMeshProUGUI>();
		if (textUi)
		{
			textUi.text = text;
			return;
		}
	}
}
