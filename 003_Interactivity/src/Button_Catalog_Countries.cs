/*
 * Drives one country button in the card catalog. Setup fills in the flag, a "count / total" label,
 * a new-players badge and a claim badge. The label's first number is the count the badge manager
 * last stored for the country, not the live collected count. OnPresentButton compares that stored
 * count with the live one, rolls the label up in a coroutine when it grew, then stores the live
 * count. Press, release and presentation all go through PlayAnim, which remembers the last legacy
 * Animation clip so release can return to it and later clips can cross-fade. OnClick opens the
 * team catalog for this country and set, and MarkAsViewed clears the new-card flag for every
 * player passed to Setup.
 */
using dalnevex.soccer;
using I2.Loc;
using ZendaTro;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Button_Catalog_Countries : MonoBehaviour
{
	/// <summary>
	/// Length in seconds of the count roll-up in AnimateCollectedPlayersIncrease.
	/// </summary>
	private const float NEW_PLAYER_ANIM_DURATION = 1f;

	/// <summary>
	/// Fade time PlayAnim uses when the previously cached clip is still playing.
	/// </summary>
	private const float DEFAULT_CROSS_FADE_LENGTH = 0.15f;

	[SerializeField]
	private Animation anim;

	[SerializeField]
	private BadgeIcon newBadge;

	[SerializeField]
	private BadgeIcon claimBadge;

	[SerializeField]
	private Image flagImg;

	[SerializeField]
	private TextMeshProUGUI cardTotal;

	/// <summary>
	/// Set in Setup. At presentation it decides whether a complete set ends in the highlighted
	/// clip.
	/// </summary>
	private bool _canUnlockReward;

	private Country _country;

	private int _countrySet;

	/// <summary>
	/// Last clip played with updateCachedAnimState true. Setup empties it, so the first PlayAnim
	/// after Setup uses Play rather than CrossFade.
	/// </summary>
	private string _cachedAnimState;

	/// <summary>
	/// Setup resets this to transparent black, so the first animation event reacts to any other
	/// label color.
	/// </summary>
	private Color _cachedFontColor;

	/// <summary>
	/// Own copy of the players passed to Setup, kept for MarkAsViewed.
	/// </summary>
	private List<CardCatalogPlayerData> _countrySetPlayers = new List<CardCatalogPlayerData>();

	public void Setup(Country country, int set, IList<CardCatalogPlayerData> countrySetPlayers, Sprite flagSprite)
	{

		this._country = country;
		this._countrySet = set;
		this._cachedAnimState = string.Empty;
		this._cachedFontColor = new Color(0f, 0f, 0f, 0f);

		base.gameObject.name = "Button_" + country;

		GameStateManager mgr = Manager<GameStateManager>.Instance;
		GameStateProxy gameStateProxy = mgr.GetGameStateProxy(TeamType.User);

		int totalCollected, total;
		// Only total is used here. The shown numerator is the stored badge count, so the label
		// keeps the last presented value until OnPresentButton rolls it up.
		mgr.tuning.playerdb.GetCardCollectedDisplayText(gameStateProxy, country, set, out totalCollected, out total);

		this.cardTotal.text = string.Format("{0} / {1}", BadgeManagerBehaviour.Instance.GetCountryCount(country), total);

		// A null sprite leaves whatever flag the image already shows.
		if (flagSprite != null)
			this.flagImg.sprite = flagSprite;

		// Clearing first keeps a reused button from piling up players from an earlier Setup.
		this._countrySetPlayers.Clear();
		this._countrySetPlayers.AddRange(countrySetPlayers);
		this.newBadge.Set(BadgeManagerBehaviour.Instance.GetHaveNewPlayers(countrySetPlayers));

		this._canUnlockReward = UIScreen_Catalog_Team.GetCanUnlockRewardCard(country, set);
		this.claimBadge.Set(this._canUnlockReward);
	}

	private bool GetIsHighlightedState()
	{
		return _cachedAnimState == "ButtonHilited";
	}

	//	There is something funky with triggering states in bush/animator so don't do that ...
	public void OnPressed()
	{
		// While highlighted, pressing and releasing leave the animation alone.
		if (!GetIsHighlightedState())
		{
			// The cache is not updated, so release can go back to the clip that was playing before
			// the press.
			PlayAnim("ButtonPressed", updateCachedAnimState: false);
		}
	}
	public void OnRelease()
	{
		if (!GetIsHighlightedState())
		{
			PlayAnim(this._cachedAnimState);
		}
	}
	public void OnClick()
	{
		// The setup callback hands the team screen the same country and set this button was set up
		// with.
		ScreenManager.Instance.ShowScreen("Default_In", "Default_Out", delegate(UIScreen_Catalog_Team catalogTeamScreen)
		{
			UIScreen_Catalog_Team.SetupParams setupParams = new UIScreen_Catalog_Team.SetupParams();

			setupParams.TeamCountry = this._country;
			setupParams.CountrySet = this._countrySet;

			catalogTeamScreen.Setup(setupParams);
		}, true, false, PreviousScreenBehaviour.Add);
	}

	public void OnCatalogButtonAnimationEvent()
	{
		// Runs only when the label color differs from the last one seen, so the text reassignment
		// happens once per color change and not on every event.
		if (this.cardTotal.color != this._cachedFontColor)
		{
			this.cardTotal.text = this.cardTotal.text;
			this._cachedFontColor = this.cardTotal.color;
		}
	}

	private void PlayAnim(string animName, float fadeLength = DEFAULT_CROSS_FADE_LENGTH, bool updateCachedAnimState = true)
	{
		bool isPlaying = false;

		// With no cached clip, isPlaying stays false and the new clip starts with Play.
		if (!string.IsNullOrEmpty(this._cachedAnimState))
		{
			isPlaying = this.anim.IsPlaying(this._cachedAnimState);
		}

		// Blend from a still-playing clip, otherwise start the new one outright.
		if (isPlaying)
		{
			this.anim.CrossFade(animName, fadeLength);
		}
		else
		{
			this.anim.Play(animName);
		}

		if (updateCachedAnimState)
		{
			this._cachedAnimState = animName;
		}
	}

	/// <summary>
	/// Returns true only when a roll-up coroutine was started.
	/// </summary>
	public bool OnPresentButton(Country country, int set)
	{

		GameStateManager mgr = Manager<GameStateManager>.Instance;
		GameStateProxy gameStateProxy = mgr.GetGameStateProxy(TeamType.User);

		int totalCollected, total;
		mgr.tuning.playerdb.GetCardCollectedDisplayText(gameStateProxy, country, set, out totalCollected, out total);

		int countryCount = BadgeManagerBehaviour.Instance.GetCountryCount(country);
		//	First immediately set the animator back to its normal state. We will play other transitions after that if need be.
		PlayAnim("ButtonNormal");

		bool playedAnim = false;

		// For example, stored 3, collected 5, total 10: the label rolls from 3 to 5 and the method
		// returns true.
		if (totalCollected > countryCount)
		{
			StartCoroutine(AnimateCollectedPlayersIncrease(countryCount, totalCollected, total));
			playedAnim = true;
			Debug.Log(this.gameObject.name + "'s count went from " + countryCount + " to " + totalCollected);
		}
		else if(totalCollected == total && this._canUnlockReward)
		{
			// Reached only when the count did not grow. A complete set with a claimable reward
			// goes straight to the highlight.
			PlayAnim("ButtonHilited");
		}

		// The stored count is updated at once, before any roll-up finishes, so the next Setup
		// shows the new number.
		BadgeManagerBehaviour.Instance.UpdateCountryCount(country, totalCollected);

		return playedAnim;
	}

	private IEnumerator AnimateCollectedPlayersIncrease(int startCount, int endCount, int totalCount)
	{
		// Counts down from the full duration and the loop stops once it goes below zero.
		float tmpTime = NEW_PLAYER_ANIM_DURATION;
		int currentCount = startCount;

		PlayAnim("ButtonNumberRollup");

		while (tmpTime >= 0f)
		{
			// Progress runs from 0 to 1. For example, 3 to 5 after 0.25 s gives Lerp 3.5, and the
			// ceiling makes it 4. The ceiling also lets the last pass reach endCount when its
			// fraction is just under 1.
			currentCount = Mathf.CeilToInt(Mathf.Lerp(startCount, endCount, (NEW_PLAYER_ANIM_DURATION - tmpTime) / NEW_PLAYER_ANIM_DURATION));
			this.cardTotal.text = string.Format("{0} / {1}", currentCount, totalCount);

			// Frame time is subtracted, so the roll-up lasts about one second whatever the frame
			// rate.
			tmpTime -= Time.deltaTime;
			yield return null;
		}

		Debug.Assert(currentCount == endCount, "Current count (" + currentCount + ") != End count (" + endCount + ")!");

		// After the roll-up, a now-complete set with a claimable reward is highlighted, and
		// anything else returns to normal.
		if (endCount == totalCount && this._canUnlockReward)
		{
			PlayAnim("ButtonHilited");
		}
		else
		{
			PlayAnim("ButtonNormal");
		}
	}

	public void MarkAsViewed()
	{
		// Raises one ClearNewCardEvent per player template in this country set.
		foreach (CardCatalogPlayerData data in this._countrySetPlayers)
		{
			EventManager.Raise(new ClearNewCardEvent {TemplateId = data.templateId});
		}
	}
}
