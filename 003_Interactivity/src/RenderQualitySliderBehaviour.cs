/*
 * Quality slider that maps the slider onto an index into QualityManager.DEVICE_SETTINGS. The label
 * updates every frame, and OnClick applies the chosen setting only when it differs from the last
 * one applied.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RenderQualitySliderBehaviour : MonoBehaviour
{
	private const string TITLE_FORMAT = "Quality: {0}";

	private const float DEFAULT_SLIDER_VALUE = 0.5f;

	[SerializeField]
	private Slider _slider;

	[SerializeField]
	private TextMeshProUGUI _title;

	private string _currentQualityTitle = "??";

	private void Awake()
	{
		this._slider.value = 0.5f;
		this._title.text = string.Format("Quality: {0}", this._currentQualityTitle);
	}

	public void OnClick()
	{
		string qualityTitle = this.GetQualityTitle();
		if (qualityTitle != this._currentQualityTitle)
		{
			this._currentQualityTitle = qualityTitle;
			QualityManager.Set(this._currentQualityTitle);
		}
	}

	private string GetQualityTitle()
	{
		// The index is round((length − 1) · value), so 5 settings at 0.5 give index 2, and a value
		// of 0 or 1 picks the first or last setting.
		int num = Mathf.RoundToInt(Mathf.Max(QualityManager.DEVICE_SETTINGS.Length - 1, 0) * this._slider.value);
		return QualityManager.DEVICE_SETTINGS[num];
	}

	private void Update()
	{
		this._title.text = string.Format("Quality: {0}", this.GetQualityTitle());
	}
}
