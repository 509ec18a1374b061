/*
 * Exposes Inspector-assigned buttons, each paired with a sound name, plus a back button, and
 * offers an empty overridable disposal hook.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_Custom_Modal_Dialog : MonoBehaviour {
	public UI_Custom_Modal_Dialog() {
	}
	
	[SerializeField]
	private UI_Custom_Modal_Dialog.CustomButton[] Buttons;

	[SerializeField]
	private Button BackButton;

	public UI_Custom_Modal_Dialog.CustomButton[] GetButtons() {
		return Buttons;
	}

	public Button getRegisteredBackButton() {
		return BackButton;
	}

	public virtual void OnDisposed() {
	}
	
	/// <summary>
	/// Marked serializable so Unity can store and edit these entries inside the Buttons array.
	/// </summary>
	[Serializable]
	public class CustomButton {
		public CustomButton() {
		}

		public Button button;

		public String sound;
	}
}
