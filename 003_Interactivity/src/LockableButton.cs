/*
 * Enables or disables a Unity button from a lock state, showing the lock's description while
 * locked and hiding that message once the lock is unlocked or reset.
 */
using UnityEngine;
using dalnevex.soccer;
using UnityEngine.UI;
using ZendaTro;
using TMPro;

[RequireComponent(typeof(Button))]
public class LockableButton : MonoBehaviour {
	[SerializeField]
	private ButtonLockState lockState;
	[SerializeField]
	private TextMeshProUGUI LockMessage;
	[SerializeField]
	private GameObject LockMessageParent;

	private Button button;
	
	/// <summary>
	/// UpdateLockState is private and runs only on unlock or reset events, so the button's look
	/// before either event comes from the scene.
	/// </summary>
	void Awake() {
		if (lockState != null) {
			lockState.OnUnlock += UpdateLockState;
			lockState.OnReset += UpdateLockState;
		}
		button = GetComponent<Button>();
	}

	void UpdateLockState() {
		
		// lock state might have been resut; consider us unlocked if so
		if (lockState == null || lockState.IsUnlocked()) {
			if(LockMessageParent)
				LockMessageParent.SetActive(false);
			button.interactable = true;
		}
		else {
			if(LockMessageParent)
				LockMessageParent.SetActive(true);
			LockMessage.text = lockState.GetDescription();
			button.interactable = false;
		}
	}
}
