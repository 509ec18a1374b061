/*
 * Fades a scrollbar in while its value moves and back to minAlpha once scrolling stops. Each real
 * change in value fades the CanvasGroup up and resets a hold timer. A coroutine counts that timer
 * down and then starts the fade out. It keeps the fade out so new scrolling can stop it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(Scrollbar),typeof(CanvasGroup))]
public class ScrollbarTweenBehavior : MonoBehaviour 
{
	/// <summary>
	/// Alpha while idle; Awake starts the scrollbar at this value.
	/// </summary>
	[SerializeField] private float minAlpha;
	[SerializeField] private float tweenDuration = 0.5f;

	private CanvasGroup canvasGroup;
	private float fadeElapsed;
	private float previousValue;
	private IEnumerator waitForFade;
	private IEnumerator alphaTweenOut;

	void Awake()
	{
		Scrollbar scrollbar = GetComponent<Scrollbar>();
		scrollbar.onValueChanged.AddListener(OnScrollbarValueChanged);
		this.previousValue = scrollbar.value;
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = minAlpha;
	}
	
	/// <summary>
	/// The value is compared with the last one seen, so events that do not move the scrollbar leave
	/// the fade alone.
	/// </summary>
	void OnScrollbarValueChanged(float value)
	{
		Scrollbar scrollbar = GetComponent<Scrollbar>();
		if(scrollbar.value != previousValue)
		{
			// With tweenDuration 0.5 the bar fades in over 0.125 s, stays for 0.25 s after the
			// last move, then fades out over 0.125 s.
			fadeElapsed = tweenDuration*0.5f;
			if(alphaTweenOut != null)
			{
				StopCoroutine(alphaTweenOut);
				alphaTweenOut = null;
			}
			if(canvasGroup.alpha < 1.0f)
			{
				canvasGroup.TweenAlpha(this, 1, tweenDuration*0.25f);
			}
			// Only one countdown runs at a time; later changes just reset fadeElapsed, which
			// pushes the fade out back.
			if(waitForFade == null)
			{
				waitForFade = WaitForFadeOut();
				// StartCoroutine cannot run on an inactive object, so the coroutine is only
				// started while the object is active.
				if(gameObject.activeSelf)
				{
					StartCoroutine(waitForFade);
				}
			}
			previousValue = scrollbar.value;
		}
	}

	public IEnumerator WaitForFadeOut()
	{
		while(fadeElapsed > 0)
		{
			fadeElapsed -= Time.deltaTime;
			yield return null;
		}
		alphaTweenOut = canvasGroup.TweenAlpha(this, minAlpha, tweenDuration*0.25f);
		// Clearing this lets the next scroll start a new countdown.
		waitForFade = null;
	}
}
