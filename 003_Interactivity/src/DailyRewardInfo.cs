using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using ZendaTro;
using TMPro;

/// <summary>
/// A pop-up that displays information about the daily reward.
/// </summary>
/// <remarks>
/// @ingroup daily_reward
/// </remarks>
public class DailyRewardInfo : MonoBehaviour
{
	/// <summary>
	/// The reward title.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI rewardTitle;
	
	/// <summary>
	/// The reward desc.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI rewardDesc;

	/// <summary>
	/// The daily reward card that shows information about the card.
	/// </summary>
	[SerializeField]
	private DailyRewardCard dailyRewardCard;

	/// <summary>
	/// Time it takes to animate from the day card to the pop-up.
	/// </summary>
	[SerializeField]
	private float animLength;

	/// <summary>
	/// The animation curve, to make it items lerp a little nicer.
	/// </summary>
	[SerializeField]
	private AnimationCurve animCurve;

	/// <summary>
	/// The layout group to disable, as this will be manipulating the daily reward card in an controlled manner.
	/// </summary>
	[SerializeField]
	private VerticalLayoutGroup layoutGroup;

	/// <summary>
	/// The original position of its parent. Used to reset the object.
	/// </summary>
	private Vector3 originalPosition;

	/// <summary>
	/// The original scale of its parent. Used to reset the object.
	/// </summary>
	private Vector3 originalScale;
	/// <summary>
	/// The position to start animating from.
	/// </summary>
	private Vector3 startPosition;
	/// <summary>
	/// The scale to start animating from.
	/// </summary>
	private Vector3 startScale;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
	}

	/// <summary>
	/// Init with the specified title, reward, claimed and starting position and scale.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="reward">Reward.</param>
	/// <param name="completed">If set to <c>true</c> this reward has been claimed.</param>
	/// <param name="startPosition">The world position to animate from.</param>
	/// <param name="startScale">The world scale to animate from.</param>
	public void Init(string title, GeneralReward reward, bool completed, Vector3 startPosition, Vector3 startScale)
	{
		rewardTitle.text = title;
		rewardDesc.text = reward != null ? reward.Title : string.Empty;
		// Day -1 skips the day label, a null callback makes clicks do nothing, and MaxValue hides
		// the timer.
		dailyRewardCard.Init(-1, reward, completed, null, DateTime.MaxValue);
		// The reward's resting position and scale are read before any animation moves it; both
		// animations and Close return it here.
		originalPosition = dailyRewardCard.GetRewardPosition();
		originalScale = dailyRewardCard.GetRewardScale();
		// The object must be active before StartCoroutine, which fails on an inactive GameObject.
		gameObject.SetActive(true);
		StartCoroutine(AnimateOpen(startPosition, startScale));
	}

	/// <summary>
	/// Animates the open.
	/// </summary>
	/// <param name="startPosition">Start position.</param>
	/// <param name="startScale">Start scale.</param>
	public IEnumerator AnimateOpen(Vector3 startPosition, Vector3 startScale)
	{
		// The layout group stays off while animating so it cannot snap the reward back into place
		// mid-animation.
		layoutGroup.enabled = false;
		this.startPosition = startPosition;
		this.startScale = startScale;
		if (ScreenManager.Instance != null)
		{
			// Global input is blocked until the animation ends; if the coroutine is stopped early,
			// it is never turned back on.
			ScreenManager.Instance.ToggleGlobalInput(false);
		}
		dailyRewardCard.ShowExtraDetails(false);
		dailyRewardCard.SetRewardScaleAndPosition(startScale, startPosition);
		float currentTime = animLength;
		// The loop counts down from animLength, so the curve is evaluated from 0 towards 1. With
		// animLength 0.5 and 60 fps it runs about 31 frames.
		while (currentTime >= 0.0f)
		{
			dailyRewardCard.SetRewardScaleAndPosition(Vector3.Lerp(startScale, originalScale, animCurve.Evaluate(1.0f - currentTime / animLength)),
			                                  Vector3.Lerp(startPosition, originalPosition, animCurve.Evaluate(1.0f - currentTime / animLength)));
			yield return new WaitForEndOfFrame();
			currentTime -= Time.deltaTime;
		}
		// The final frame usually stops short of t = 1, so the end state is set exactly here.
		dailyRewardCard.SetRewardScaleAndPosition(originalScale, originalPosition);
		dailyRewardCard.ShowExtraDetails(true);
		layoutGroup.enabled = true;
		if (ScreenManager.Instance != null)
		{
			ScreenManager.Instance.ToggleGlobalInput(true);
		}
		yield break;
	}

	/// <summary>
	/// Animates the close.
	/// </summary>
	public IEnumerator AnimateClose(Action OnComplete)
	{
		if (ScreenManager.Instance != null)
		{
			ScreenManager.Instance.ToggleGlobalInput(false);
		}
		layoutGroup.enabled = false;
		dailyRewardCard.ShowExtraDetails(false);
		// Uses the start values stored by the last AnimateOpen, so AnimateClose must come after an
		// open.
		dailyRewardCard.SetRewardScaleAndPosition(originalScale, originalPosition);
		float currentTime = animLength;
		while (currentTime >= 0.0f)
		{
			dailyRewardCard.SetRewardScaleAndPosition(Vector3.Lerp(originalScale, startScale, animCurve.Evaluate(1.0f - currentTime / animLength)),
			                                  Vector3.Lerp(originalPosition, startPosition, animCurve.Evaluate(1.0f - currentTime / animLength)));
			yield return new WaitForEndOfFrame();
			currentTime -= Time.deltaTime;
		}
		dailyRewardCard.SetRewardScaleAndPosition(startScale, startPosition);
		// The pop-up is hidden before the reward is put back in its resting place, so that reset
		// is never seen on screen.
		gameObject.SetActive(false);
		dailyRewardCard.ShowExtraDetails(true);
		dailyRewardCard.SetRewardScaleAndPosition(originalScale, originalPosition);
		layoutGroup.enabled = true;
		if (ScreenManager.Instance != null)
		{
			ScreenManager.Instance.ToggleGlobalInput(true);
		}
		if (OnComplete != null)
		{
			// Runs only after input is re-enabled and the pop-up is hidden.
			OnComplete();
		}
		yield break;
	}

	/// <summary>
	/// Closes the pop-up immediately and resets the reward to its original scale and position.
	/// </summary>
	public void Close()
	{
		gameObject.SetActive(false);
		dailyRewardCard.SetRewardScaleAndPosition(originalScale, originalPosition);
	}

}
