/*
 * Resolution slider that scales the starting screen size between a DPI-based minimum and full
 * size. It shows the resulting dimensions every frame and, on click, applies them fullscreen when
 * they differ from the current ones.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScreenResolutionSliderBehaviour : MonoBehaviour
{
	private const float MIN_DPI = 100f;

	private const float DEFAULT_SCALE = 1f;

	private const float MIN_SCALE = 0.25f;

	private const string TITLE_FORMAT = "Res ({0}x{1})";

	[SerializeField]
	private Slider _slider;

	[SerializeField]
	private TextMeshProUGUI _title;

	private float _minScale;

	private float _maxScale;

	private float _fullResWidth;

	private float _fullResHeight;

	private void Awake()
	{
		this._maxScale = 1f;
		// The minimum scale is 100/dpi, kept between 0.25 and 1: 400 dpi gives 0.25, 200 dpi gives
		// 0.5, and an unreported dpi of 0 falls back to 0.25.
		this._minScale = Mathf.Min((!Mathf.Approximately(Screen.dpi, 0f)) ? Mathf.Max(100f / Screen.dpi, MIN_SCALE) : MIN_SCALE, this._maxScale);
		// The full size is captured once here, so later resolution changes don't move the base the
		// slider scales from.
		this._fullResWidth = (float)Screen.width;
		this._fullResHeight = (float)Screen.height;
		this._title.text = string.Format("Res ({0}x{1})", Screen.width, Screen.height);
		this._slider.value = 1f;
	}

	public void OnClick()
	{
		int num;
		int num2;
		this.GetScreenDimensions(out num, out num2);
		if (Screen.width != num || Screen.height != num2)
		{
			Screen.SetResolution(num, num2, true);
		}
	}

	private void GetScreenDimensions(out int width, out int height)
	{
		float num = Mathf.Lerp(this._minScale, this._maxScale, this._slider.value);
		width = Mathf.RoundToInt(this._fullResWidth * num);
		height = Mathf.RoundToInt(this._fullResHeight * num);
	}

	private void Update()
	{
		int num;
		int num2;
		this.GetScreenDimensions(out num, out num2);
		this._title.text = string.Format("Res ({0}x{1})", num, num2);
	}
}
