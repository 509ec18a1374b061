using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using dalnevex.soccer;

// This class replaces Localize on TextMeshes when we are using a fallback language which employs asian language
// characters and glyphs.
[AddComponentMenu("UI/Localize Text Fallack", 101)]
public class LocalizeTextFallbackBehaviour : MonoBehaviour
{
	void Awake ()
	{
		// Depends on LocalizationManager.Instance existing and having set UseTextFallback before
		// this Awake runs.
		if (!dalnevex.soccer.LocalizationManager.Instance.UseTextFallback) {
			// We don't need to replace the TextMesh components if we are using the TextMeshes
			return;
		}

		//
		// We can only do this if these components are present
		//
		Localize localize = GetComponent<Localize>();
		Debug.Assert(localize != null);
		if (localize == null) {
			return;
		}

		TextMeshProUGUI textMesh = GetComponent<TextMeshProUGUI>();
		Debug.Assert(textMesh != null);
		if (textMesh == null) {
			return;
		}

		//
		// Copy the styling from the TextMesh to the TextObject to tcreate a fallbackclass
		//
		Text unityText = GetComponent<Text>();
		if (unityText == null) {
			unityText = gameObject.AddComponent<Text>();
		}
		// Uses the built-in system font in place of the TextMesh Pro font for Asian glyphs.
		unityText.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
		unityText.fontSize = (int)textMesh.fontSize;
		// The +1 converts the TextMesh Pro spacing offset into Unity Text's multiplier, where 1
		// means normal spacing.
		unityText.lineSpacing = textMesh.lineSpacing+1;
		switch(textMesh.alignment) {
		case TextAlignmentOptions.TopLeft:
			unityText.alignment = TextAnchor.UpperLeft;
			break;
		case TextAlignmentOptions.Top:
		case TextAlignmentOptions.TopJustified:
			unityText.alignment = TextAnchor.UpperCenter;
			break;
		case TextAlignmentOptions.TopRight:
			unityText.alignment = TextAnchor.UpperRight;
			break;
		case TextAlignmentOptions.Left:
			unityText.alignment = TextAnchor.MiddleLeft;
			break;
		case TextAlignmentOptions.Center:
		case TextAlignmentOptions.Justified:
			unityText.alignment = TextAnchor.MiddleCenter;
			break;
		case TextAlignmentOptions.Right:
			unityText.alignment = TextAnchor.MiddleRight;
			break;
		case TextAlignmentOptions.BottomLeft:
			unityText.alignment = TextAnchor.LowerLeft;
			break;
		case TextAlignmentOptions.Bottom:
		case TextAlignmentOptions.BottomJustified:
			unityText.alignment = TextAnchor.LowerCenter;
			break;
		case TextAlignmentOptions.BottomRight:
			unityText.alignment = TextAnchor.LowerRight;
			break;
		// Alignments not listed here keep the Text component's existing alignment.
		default:
			Debug.Assert(false, "Unhandled text alignment");
			break;
		}
		Debug.LogWarning("TODO: Still waiting for Unity to support setting text overflow via script");
		unityText.resizeTextForBestFit = textMesh.enableAutoSizing;
		unityText.resizeTextMinSize = (int)textMesh.fontSizeMin;
		unityText.resizeTextMaxSize = (int)textMesh.fontSizeMax;
		unityText.color = textMesh.faceColor;

		//
		// Disable the secondary one we don't want to use
		//
		textMesh.enabled = false;

		//
		// Point the localizer at the new component
		//
		localize.mTarget = null;
	}
}
