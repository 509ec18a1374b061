/*
 * SetTutorialDialog fills every label from the dialog data. For most labels, SetTerm joins the
 * category and the term into one key, looks it up with I2 Localization, and passes the result to
 * SetText. SetText shows a label only when its text is non-empty, so an unused slot disappears.
 * Labels and the Picture that are not assigned in the inspector are skipped. The picture appears
 * only when the data names an image, which is fetched by that name from the "MainGui" sprite
 * atlas.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZendaTro;

/// <summary>
/// The tutorial dialog shown through ModalDialogManager. Every text is a term under the init
/// params' localization category, except a bottom message that arrives localized already; a
/// text with no term is hidden.
/// </summary>
public class ModalDialog_Tutorial : UI_Custom_Modal_Dialog
{
	[SerializeField] private TextMeshProUGUI Title;
	[SerializeField] private TextMeshProUGUI TopMessage;
	[SerializeField] private TextMeshProUGUI BottomMessage;
	[SerializeField] private TextMeshProUGUI ButtonText;
	[SerializeField] private Image Picture;
	[SerializeField] private TextMeshProUGUI LeftSmallSlotMessage;
	[SerializeField] private TextMeshProUGUI RightLargeSlotMessage;
	[SerializeField] private TextMeshProUGUI LeftLargeSlotMessage;
	[SerializeField] private TextMeshProUGUI RightSmallSlotMessage;
	[SerializeField] private TextMeshProUGUI LeftSlotMessage;
	[SerializeField] private TextMeshProUGUI MidSlotMessage;
	[SerializeField] private TextMeshProUGUI RightSlotMessage;

	public void SetTutorialDialog(ModalDialogManager.TutorialInitParams initParams)
	{
		TutorialDialogData data = initParams.dialogData;
		string category = initParams.locCategory;

		// The key is the plain join of the two strings: category "A/" and term "B" look up "A/B".
		SetTerm(Title, category, data.Title);
		SetTerm(TopMessage, category, data.TopMessage);
		// When bottomMsgLocalized is set, BottomMessage is already display text, so it skips the
		// lookup.
		if (initParams.bottomMsgLocalized)
		{
			SetText(BottomMessage, data.BottomMessage);
		}
		else
		{
			SetTerm(BottomMessage, category, data.BottomMessage);
		}
		SetTerm(ButtonText, category, data.ButtonText);
		SetTerm(LeftSmallSlotMessage, category, data.LeftSmallSlotMessage);
		SetTerm(RightLargeSlotMessage, category, data.RightLargeSlotMessage);
		SetTerm(LeftLargeSlotMessage, category, data.LeftLargeSlotMessage);
		SetTerm(RightSmallSlotMessage, category, data.RightSmallSlotMessage);
		SetTerm(LeftSlotMessage, category, data.LeftSlotMessage);
		SetTerm(MidSlotMessage, category, data.MidSlotMessage);
		SetTerm(RightSlotMessage, category, data.RightSlotMessage);

		if (Picture != null)
		{
			// Without an image the picture is hidden, so the previous sprite does not show.
			bool hasImage = !string.IsNullOrEmpty(data.Image);
			Picture.gameObject.SetActive(hasImage);
			if (hasImage)
			{
				Picture.sprite = SpriteAtlasResolver.GetSprite("MainGui", data.Image);
			}
		}
	}

	private static void SetTerm(TextMeshProUGUI label, string category, string term)
	{
		// A null or empty term becomes null, and null hides the label.
		SetText(label, string.IsNullOrEmpty(term) ? null : I2.Loc.LocalizationManager.GetTermTranslation(category + term));
	}

	private static void SetText(TextMeshProUGUI label, string text)
	{
		if (label != null)
		{
			// The text is assigned even when the label is hidden, so a reused dialog loses the old
			// text.
			label.gameObject.SetActive(!string.IsNullOrEmpty(text));
			label.text = text;
		}
	}
}
