using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZendaTro;

/// <summary>
/// A tutorial dialog laid over the running screen. Its button closes it; when the step names a
/// button code, the button sits over the tutorial object of that name and clicking it also clicks
/// that object.
/// </summary>
public class UI_Interactive_Tutorial_Dialog : MonoBehaviour
{
	private const string LOC_CATEGORY = "FE Tutorials/";
	private const string OUT_ANIMATION = "Out";

	public Button button;

	[SerializeField] private TextMeshProUGUI Title;
	[SerializeField] private TextMeshProUGUI TopMessage;
	[SerializeField] private TextMeshProUGUI BottomMessage;
	[SerializeField] private TextMeshProUGUI ButtonText;

	public void SetTutorialDialog(TutorialDialogData dialogData, Transform parent, string buttonCode)
	{
		transform.SetParent(parent, false);

		SetTerm(Title, dialogData.Title);
		SetTerm(TopMessage, dialogData.TopMessage);
		SetTerm(BottomMessage, dialogData.BottomMessage);
		SetTerm(ButtonText, dialogData.ButtonText);

		if (!string.IsNullOrEmpty(buttonCode))
		{
			TutorialObject target = FindTutorialObject(buttonCode);
			if (target != null)
			{
				button.transform.position = target.transform.position;
				button.onClick.AddListener(target.DoFakeClick);
			}
			else
			{
				Debug.LogWarning("UI_Interactive_Tutorial_Dialog: no TutorialObject '" + buttonCode + "'");
			}
		}
	}

	/// <summary>
	/// Plays the out animation, if the dialog has one, and reports when it has finished.
	/// </summary>
	public IEnumerator StartOutAnimation(Action<bool> onFinished)
	{
		Animation anim = GetComponent<Animation>();
		if (anim != null && anim.GetClip(OUT_ANIMATION) != null)
		{
			anim.Play(OUT_ANIMATION);
			while (anim.IsPlaying(OUT_ANIMATION))
			{
				yield return null;
			}
		}

		if (onFinished != null)
		{
			onFinished(true);
		}
	}

	private static TutorialObject FindTutorialObject(string name)
	{
		int uid = name.GetHashCode();
		foreach (UnityEngine.Object found in Resources.FindObjectsOfTypeAll(typeof(TutorialObject)))
		{
			TutorialObject obj = found as TutorialObject;
			if (obj != null && obj.UID == uid && obj.gameObject.activeInHierarchy)
			{
				return obj;
			}
		}
		return null;
	}

	private static void SetTerm(TextMeshProUGUI label, string term)
	{
		if (label != null)
		{
			bool hasText = !string.IsNullOrEmpty(term);
			label.gameObject.SetActive(hasText);
			label.text = hasText ? I2.Loc.LocalizationManager.GetTermTranslation(LOC_CATEGORY + term) : string.Empty;
		}
	}
}
