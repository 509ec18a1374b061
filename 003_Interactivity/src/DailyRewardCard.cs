using System;
using UnityEngine;
using UnityEngine.UI;
using ZendaTro;
using TMPro;

/// <summary>
/// This class controls the behaviour of a daily reward.
/// </summary>
/// <remarks>
/// @ingroup daily_reward
/// </remarks>
public class DailyRewardCard : MonoBehaviour
{
	/// <summary>
	/// The object shown when this reward has been claimed.
	/// </summary>
	[SerializeField]
	private GameObject completedObject;

	/// <summary>
	/// Time remaining to next log-on (if applicable).
	/// </summary>
	[SerializeField]
	private GameObject timeRemainingGO;

	/// <summary>
	/// The background for the description text.
	/// </summary>
	[SerializeField]
	private GameObject descBGGO;

	/// <summary>
	/// The background for the day text.
	/// </summary>
	[SerializeField]
	private GameObject dayTextBGGO;

	/// <summary>
	/// The card pack object.
	/// </summary>
	[SerializeField]
	private GameObject cardPack;

	/// <summary>
	/// The card type text.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI cardTypeText;

	/// <summary>
	/// The day this daily reward is for in the log in sequence.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI dayText;

	/// <summary>
	/// The UI element to show info about this days reward. Time till next log in or claim reward.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI timeRemainingText;

	/// <summary>
	/// The premium reward, gold.
	/// </summary>
	[SerializeField]
	private CurrencyRewardView PremiumReward;

	/// <summary>
	/// The standard reward, coins.
	/// </summary>
	[SerializeField]
	private CurrencyRewardView StandardReward;

	/// <summary>
	/// The energy reward.
	/// </summary>
	[SerializeField]
	private EnergyRewardView EnergyReward;

	/// <summary>
	/// The card object to display a card reward.
	/// </summary>
	[SerializeField]
	private CardProxyCatalogCountry cardProxy;

	/// <summary>
	/// The type of card to show the reward as (normal, TOTS etc)
	/// </summary>
	[SerializeField]
	private CardTypes.CardPrefabType cardPrefabType;

	/// <summary>
	/// The size of card to show the reward as (this one just uses normal size).
	/// </summary>
	[SerializeField]
	private CardTypes.CardSize cardSize;
	/// <summary>
	/// A callback for when this day's reward is clicked on while it can be claimed.
	/// </summary>
	private Action<int> buttonPressed;

	/// <summary>
	/// The target time if this daily reward as a claimable timer. 
	/// </summary>
	private DateTime targetTime;

	/// <summary>
	/// The day in the log in streak.
	/// </summary>
	private int day = 0;

	/// <summary>
	/// Has this reward been claimed.
	/// </summary>
	private bool completed;

	/// <summary>
	/// The rewardTransform.
	/// </summary>
	private Transform rewardTransform;

	/// <summary>
	/// The current player card view for when this class displays a card reward.
	/// </summary>
	private PlayerCardView playerView;

	/// <summary>
	/// Gets the day this reward is for in the sequence.
	/// </summary>
	/// <value>The day this reward is for.</value>
	public int Day { get { return day; } }

	/// <summary>
	/// Inits this daily reward card.
	/// </summary>
	/// <returns>The daily reward card.</returns>
	/// <param name="day">Day this reward is for in the sequence.</param>
	/// <param name="reward">The reward this is for.</param>
	/// <param name="completed">Has this reward been claimed.</param>
	/// <param name="buttonPressed">Callback when this daily card is clicked on.</param>
	/// <param name="targetTime">Target time for when this reward can be claimed.</param>
	public DailyRewardCard Init(int day, GeneralReward reward, bool completed, Action<int> buttonPressed, DateTime targetTime)
	{
		this.day = day;
		this.buttonPressed = buttonPressed;
		this.targetTime = targetTime;
		this.completed = completed;
		// Only positive days get a label; the info pop-up passes -1, so its card keeps whatever
		// day text the prefab already holds.
		if (day > 0)
		{
			dayText.text = string.Format("Day {0}", day);
		}
		if (cardTypeText != null)
		{
			cardTypeText.text = reward != null ? reward.Title : string.Empty;
		}
		if (completedObject != null)
		{
			completedObject.SetActive(completed);
		}
		// Both currency views start hidden so that only the currencies present in this reward are
		// turned back on below.
		PremiumReward.gameObject.SetActive(false);
		StandardReward.gameObject.SetActive(false);
		if (reward != null)
		{
			if (reward.Currency != null)
			{
				// If the reward holds both gold and coins, both views show, but rewardTransform
				// ends up on whichever entry the dictionary yields last, so only that one is
				// animated.
				foreach (var rwd in reward.Currency)
				{
					if (rwd.Key == CurrencyType.Premium)
					{
						PremiumReward.gameObject.SetActive(true);
						PremiumReward.SetAmount(rwd.Value);
						rewardTransform = PremiumReward.transform;
					}
					else if (rwd.Key == CurrencyType.Standard)
					{
						StandardReward.gameObject.SetActive(true);
						StandardReward.SetAmount(rwd.Value);
						rewardTransform = StandardReward.transform;
					}
				}
				cardPack.SetActive(false);
				cardProxy.gameObject.SetActive(false);
			}
			else if (reward.CardPackType != GeneralRewardCardPackType.None && (int)reward.CardPackType != -1)
			{
				cardPack.SetActive(true);
				rewardTransform = cardPack.transform;
				cardProxy.gameObject.SetActive(false);
				StandardReward.gameObject.SetActive(false);
				PremiumReward.gameObject.SetActive(false);
			}
			else if (reward.PlayerCards != null && reward.PlayerCards.Count > 0   && CardManager.Instance != null)
			{
				// The card view left from an earlier Init is handed back before a new one is
				// docked, so re-initialising does not stack views.
				cardProxy.ReturnDockedCardToManager();
				CardTypes.CardInitParams cardParams = new CardTypes.CardInitParams(cardPrefabType, cardSize, false, null, null);
				cardProxy.gameObject.SetActive(true);
				// Only the first player card of the reward is shown.
				playerView = cardProxy.DockCard(reward.PlayerCards[0], cardParams);
				rewardTransform = playerView.transform;
				StandardReward.gameObject.SetActive(false);
				PremiumReward.gameObject.SetActive(false);
                cardPack.SetActive(false);
            }
			else
			{
				// A reward with no currency, pack or player card leaves rewardTransform at its
				// previous value, or null on a fresh card.
				DisableAllRewards();
			}
		}
		else
		{
			DisableAllRewards();
		}
		// DateTime.MaxValue means "no timer", which is what the info pop-up passes.
		if (timeRemainingGO != null && targetTime != DateTime.MaxValue)
		{
			timeRemainingGO.SetActive(true);
		}
		else if (timeRemainingGO != null)
		{
			timeRemainingGO.SetActive(false);
		}
			
		return this;
	}

	/// <summary>
	/// Disables all rewards from this card.
	/// </summary>
	private void DisableAllRewards()
	{
		StandardReward.gameObject.SetActive(false);
		PremiumReward.gameObject.SetActive(false);
		cardPack.SetActive(false);
		cardProxy.gameObject.SetActive(false);
	}
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		if(timeRemainingGO != null && timeRemainingGO.activeSelf)
		{

			// Once the target time is reached, the countdown is replaced by the localised "play
			// one game" prompt.
			if(DateTime.Compare(targetTime,ServerTime.UtcNow) <= 0)
			{
				timeRemainingText.text = I2.Loc.LocalizationManager.GetTermTranslation("Rewards/REWARDS_DAILY_PLAY_ONE_GAME", false);
			}
			else
			{
				TimeSpan diff = targetTime.Subtract(ServerTime.UtcNow);
				// Only Hours is printed, not total hours, so a gap of 1 day 2:03:04 shows as
				// "2:03:04".
				timeRemainingText.text = string.Format("{0}:{1:00}:{2:00}",diff.Hours, diff.Minutes, diff.Seconds);
			}
		}
	}

	/// <summary>
	/// Registered with the button for when the card is clicked upon.
	/// </summary>
	public void OnClicked()
	{
		if (buttonPressed != null)
		{
			buttonPressed(day);
		}
	}

	/// <summary>
	/// Gets the reward scale.
	/// </summary>
	/// <returns>The reward scale.</returns>
	public Vector3 GetRewardScale()
	{
		// The card's own transform stands in when Init set no reward transform, for example when
		// the reward was empty.
		return (rewardTransform != null ? rewardTransform : transform).localScale;
	}

	/// <summary>
	/// Gets the reward position.
	/// </summary>
	/// <returns>The reward position.</returns>
	public Vector3 GetRewardPosition()
	{
		return (rewardTransform != null ? rewardTransform : transform).position;
	}

	/// <summary>
	/// Sets the reward scale and position.
	/// </summary>
	/// <param name="scale">The new scale.</param>
	/// <param name="position">The new position.</param>
	public void SetRewardScaleAndPosition(Vector3 scale, Vector3 position)
	{
		// Null check lets the pop-up animate a card that has no visible reward without throwing.
		if (rewardTransform != null)
		{
			rewardTransform.localScale = scale;
			rewardTransform.position = position;
		}
	}
	/// <summary>
	/// Should the extra details about the reward be shown.
	/// </summary>
	/// <param name="show">If set to <c>true</c> then show.</param>
	internal void ShowExtraDetails(bool show)
	{
		if (dayText != null)
		{
			dayText.gameObject.SetActive(show);
		}
		if (cardTypeText != null)
		{
			cardTypeText.gameObject.SetActive(show);
		}
		if (completedObject != null)
		{
			// The claimed marker only shows with the details when the reward has been claimed.
			completedObject.SetActive(show && completed);
		}
		if (timeRemainingGO != null)
		{
			timeRemainingGO.SetActive(show && targetTime != DateTime.MaxValue);
		}
		if(descBGGO != null)
		{
			descBGGO.SetActive(show);
		}
		if(dayTextBGGO != null)
		{
			dayTextBGGO.SetActive(show);
		}
	}
}
