/*
 * A Unity screen that shows the daily reward calendar as rows of cards inside a scroller. When it
 * is opened with a follow-on action, it also claims today's reward and animates that reward.
 * OnSetup stores the reward interface and the optional NextScreen from SetupParams, then builds
 * the table: SetupDailyRewardTable reads the claimed days and the reward list, InitDailyData
 * groups them into rows, and CreateRewardInstance spawns each row. The rewardCards list, indexed
 * by day minus one, is shared by the claim animation and the info popup, so the table must be
 * built before either runs. After a claim, the general rewards screen is shown, and it reopens
 * this screen with the same NextScreen.
 */
using UnityEngine;
using ClientInterfaces;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using System;
using ZendaTro;
using TMPro;

public class UIScreen_DailyReward : UIScreen
{
    /// <summary>
    /// When true, Start sets the screen up from the test interface, SetupDailyRewardTable swaps in
    /// that interface, and OnSetup skips the automatic claim.
    /// </summary>
    public bool showDebugData = false;

    [SerializeField]
    private Scroller scroller;

    [SerializeField]
    private GameObject dailyRewardPrefab;

    [SerializeField]
    private GameObject dailyRewardLinePrefab;

    [SerializeField]
    private Transform dayPlacement;

    [SerializeField]
    private Vector3 cardsOffset;

    [SerializeField]
    private float cardWidth = 120.0f;
    [SerializeField]
    private float cardHeight = 150.0f;
    /// <summary>
    /// Kept as a float, so the row tests use float math: with 7 rewards, 7 / 5 = 1.4, which floors
    /// to 1 when the last row is placed.
    /// </summary>
    [SerializeField]
    private float cardPerRow = 5.0f;

    [SerializeField]
    private TextMeshProUGUI expireDate;

    [SerializeField]
    private TextMeshProUGUI expireTime;

    [SerializeField]
    private GameObject nextButton;

    [SerializeField]
    private DailyRewardInfo rewardInfo;

    [SerializeField]
    private GameObject background;

    /// <summary>
    /// A null NextScreen opens the screen just for browsing. A non-null NextScreen also shows the
    /// background and the next button, and triggers the claim check.
    /// </summary>
    public class SetupParams : IModel
    {
        public IDailyReward DailyReward;
        public System.Action NextScreen = null;

        public SetupParams(IDailyReward dailyReward)
        {
            Id = "DailyRewardSetupParams";
            DailyReward = dailyReward;
            NextScreen = null;
        }

        public string Id { get; set; }
    }

    private System.Action nextScreen = null;
    private IDailyReward dailyReward;

    /// <summary>
    /// Flat list of the card components in the order the rows were created, so index i is day i +
    /// 1. It is rebuilt on each InitDailyData.
    /// </summary>
    private List<DailyRewardCard> rewardCards = new List<DailyRewardCard>();

    /// <summary>
    /// Debug only: the empty NextScreen lambda is non-null, so the flow layout is shown, but
    /// OnSetup still skips the claim because showDebugData is set.
    /// </summary>
    void Start()
    {
        if (showDebugData)
        {
            SetupParams debugParam = new SetupParams(InterfaceInjector.ForceTestInterface<IDailyReward>());
            debugParam.NextScreen = () =>
            {
            };

            Setup(debugParam);
        }
    }

    /// <summary>
    /// Clears the old cards, then batches the rewards into rows of cardPerRow. A row is sent to
    /// CreateRewardInstance when the next row starts or after the loop ends. The row GameObjects
    /// then go to the scroller.
    /// </summary>
    private void InitDailyData(List<int> claimedDays, List<ZendaTro.DailyRewardTuningData.Reward> rewards)
    {
        for (int i = rewardCards.Count - 1; i >= 0; --i)
        {
            Destroy(rewardCards[i].gameObject);
        }
        rewardCards.Clear();

        DailyRewardLineInstance currentLineInstance = null;
        List<GameObject> lineInstances = new List<GameObject>();

        bool claimed = false;
        DateTime targetTime = DateTime.MaxValue;

        for (int i = 0, total = rewards.Count; i < total; ++i)
        {
            // A new row starts at i = 0, 5, 10 when cardPerRow is 5. The finished row is placed at
            // y = -(rows already placed) * cardHeight, for example 0 for the first row and -150
            // for the second.
            if (i % cardPerRow == 0f)
            {
                //Create card line
                if (currentLineInstance != null)
                {
                    lineInstances.Add(CreateRewardInstance(rewards, currentLineInstance, -lineInstances.Count * cardHeight));
                }

                //Create instance
                currentLineInstance = new DailyRewardLineInstance();
                currentLineInstance.offset = cardsOffset;
                currentLineInstance.cardWidth = cardWidth;
                currentLineInstance.parent = dayPlacement;
                currentLineInstance.daysToShow = new List<DailyRewardLineInstance.DailyRewardInstance>();
            }

            // claimedDays.Count is used as the index of the first unclaimed day. Only that card
            // gets a real target time, and the flag stops later cards from getting one. All other
            // cards get MaxValue.
            if (!claimed && i >= claimedDays.Count)
            {
                claimed = true;
                // If the reward can be claimed now, the target is the current server time.
                // Otherwise it is the next UTC midnight, so 15:30 on day D gives day D+1 at 00:00.
                if (dailyReward.CanClaimDailyReward() == DailyRewardClaimResult.OK)
                {
                    targetTime = ZendaTro.ServerTime.UtcNow;
                }
                else
                {
                    // Get tomorrow 00:00
                    DateTime yesterday = ZendaTro.ServerTime.UtcNow;
                    DateTime tomorrow = yesterday.AddDays(1);
                    // Adding a day and then removing that result's time of day leaves the start of
                    // the next day.
                    targetTime = tomorrow.Subtract(tomorrow.TimeOfDay);
                }
            }
            else
            {
                targetTime = DateTime.MaxValue;
            }

            var dayInstance = new DailyRewardLineInstance.DailyRewardInstance();
            dayInstance.day = i + 1;
            // A null entry in the reward list gives the card a null reward instead of throwing.
            dayInstance.reward = rewards[i] == null ? null : rewards[i].Rewards;
            dayInstance.claimed = i < claimedDays.Count;
            dayInstance.buttonPressed = OpenRewardInfo;
            dayInstance.targetTime = targetTime;
            currentLineInstance.daysToShow.Add(dayInstance);
        }
        // Add the last card line
        lineInstances.Add(CreateRewardInstance(rewards, currentLineInstance, -Mathf.FloorToInt(rewards.Count / cardPerRow) * cardHeight));

        // The scroller is terminated before it is initialized again with the new rows, starting at
        // index 0.
        scroller.Terminate();
        scroller.Initialize(new ScrollerDataSource(lineInstances.ToArray(), null, null), 0, true);
    }

    /// <summary>
    /// Spawns a row prefab, gives it its day data, and appends the cards it returns to rewardCards,
    /// which keeps that list in day order. It then parents the row under dayPlacement, keeping
    /// local values, and sets its vertical offset.
    /// </summary>
    private GameObject CreateRewardInstance(List<ZendaTro.DailyRewardTuningData.Reward> rewards, DailyRewardLineInstance instance, float y)
    {
        var prefab = Instantiate(dailyRewardLinePrefab) as GameObject;
        var lineInstance = prefab.GetComponent<DailyRewardLine>();
        lineInstance.Setup(instance);
        rewardCards.AddRange(lineInstance.ReturnPrefabs());

        var trans = prefab.transform;
        trans.SetParent(dayPlacement, false);
        trans.localScale = Vector3.one;
        trans.localPosition = new Vector3(0.0f, y, 0.0f);
        return prefab;
    }

    /// <summary>
    /// The interface is stored before the table is built, because SetupDailyRewardTable reads it.
    /// The claim check runs last, because DisplayReward indexes the freshly built rewardCards.
    /// </summary>
    protected override void OnSetup(IModel model, bool cachedModel)
    {
        SetupParams parms = (SetupParams)model;
        dailyReward = parms.DailyReward;
        nextScreen = parms.NextScreen;

        if (background != null)
        {
            background.SetActive(nextScreen != null);
        }

	    SetupDailyRewardTable();
		
		if (nextScreen != null)
		{
			// Undone by UpdateTopMenuHideList(false) in OnTransitionOutComplete.
			UpdateTopMenuHideList(true);
			nextButton.SetActive(true);

            if (!showDebugData)
            {
                CheckDailyReward();
            }
		}
		else
			nextButton.SetActive(false);
    }

    [ContextMenu("UpdateScreen")]
	private void SetupDailyRewardTable()
    {
        if (showDebugData)
        {
            dailyReward = InterfaceInjector.ForceTestInterface<IDailyReward>();
        }

        dailyReward.CanClaimDailyReward();
        List<int> claimedDays;
        dailyReward.GetClaimedDays(out claimedDays);
        List<ZendaTro.DailyRewardTuningData.Reward> rewardFullList;
        dailyReward.GetRewardList(out rewardFullList);
        var expireDateTime = dailyReward.GetEndDate();
        TimeSpan deltaTime = expireDateTime.DateTime.Subtract(ZendaTro.ServerTime.UtcNow);

        expireDate.text = String.Format(LocalizationManager.GetTermTranslation("Rewards/REWARDS_DAILY_EXPIRY", false) + "{0}/{1}/{2}", expireDateTime.DateTime.Month, expireDateTime.DateTime.Day, expireDateTime.DateTime.Year);
        // The literal string itself is used as the localization term.
        expireTime.text = LocalizationManager.GetTermTranslation("11:59 utc", false);
	
        InitDailyData(claimedDays, rewardFullList);
    }

    /// <summary>
    /// Claims only when CanClaimDailyReward returns OK. The rewarded-day count is read before the
    /// claim, so it is the zero-based card index of the day being claimed: with 3 days rewarded,
    /// card 3, which is day 4, is animated. The local GeneralReward shadows the field, hence
    /// this.dailyReward.
    /// </summary>
    void CheckDailyReward()
    {
        if (dailyReward.CanClaimDailyReward() == DailyRewardClaimResult.OK)
		{
			if (nextScreen != null)
			{
				nextButton.SetActive(false);
			}
			GeneralReward dailyReward;
            int rewardedDay = this.dailyReward.GetRewardedDays();

            this.dailyReward.ClaimRewardForCurrentDay(out dailyReward);
            StartCoroutine(DisplayReward(dailyReward, rewardedDay));
        }
	}

    [ContextMenu("ClaimReward")]
	private void ClaimNextReward()
    {
        List<DailyRewardTuningData.Reward> rewardFullList;
        dailyReward.GetRewardList(out rewardFullList);
        int rewardedDay = dailyReward.GetRewardedDays();
        StartCoroutine(DisplayReward(rewardFullList[rewardedDay].Rewards, rewardedDay + 1));
    }

    /// <summary>
    /// day is a zero-based card index and is shown as day + 1. The card is shown unclaimed, waits
    /// 0.5 s, plays RewardCheck with a sound, polls each frame until the animation ends, is shown
    /// claimed, and waits 2 s. Only then, with a non-null reward, does the general rewards screen
    /// open.
    /// </summary>
    IEnumerator DisplayReward(GeneralReward rewards, int day)
    {
        // Get card at index
        rewardCards[day].Init(day + 1, rewards, completed : false, buttonPressed: OpenRewardInfo, targetTime : DateTime.MaxValue);
        yield return new WaitForSeconds(0.5f);

        // Animations - Uncollected > check mark
        rewardCards[day].animation.Play("RewardCheck");
        AudioController.Play("BoomTextGeneric", 100f, 0.5f, 0f);
        while(rewardCards[day].animation.isPlaying) { yield return new WaitForEndOfFrame(); }
        rewardCards[day].Init(day + 1, rewards, completed : true, buttonPressed: OpenRewardInfo, targetTime: DateTime.MaxValue);

        yield return new WaitForSeconds(2f);

        if(rewards != null)
        {
            if(rewards != null)
            {
                rewards.Title = LocalizationManager.GetTermTranslation("Rewards/REWARDS_DAILY_HEADER", false);
            }

            ScreenManager.Instance.ShowScreen<UIScreen_GeneralRewards>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, (generalRewardsScreen) =>
            {
                UIScreen_GeneralRewards.SetupParams param = new UIScreen_GeneralRewards.SetupParams();
                // Closing the general rewards screen reopens this screen. Because NextScreen is
                // non-null again, OnSetup runs CheckDailyReward again, which claims only if
                // CanClaimDailyReward returns OK.
                param.NextScreen = () =>
                {
                    ScreenManager.Instance.ShowScreen<UIScreen_DailyReward>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, (dailyScreen) =>
                        {
                            //We need to get the interface again because i can change between test and real
                            UIScreen_DailyReward.SetupParams dailyParams = new UIScreen_DailyReward.SetupParams(InterfaceInjector.GetInterface<IDailyReward>());
                            // Passes the original NextScreen along so the caller's flow continues
                            // after the reopen.
                            dailyParams.NextScreen = nextScreen;

                            dailyScreen.Setup(dailyParams);
                        }, true, false, PreviousScreenBehaviour.Add);
                };
                param.Rewards.Add(rewards);
                generalRewardsScreen.Setup(param);
            }, true, false, PreviousScreenBehaviour.Add);
        }
    }

    /// <summary>
    /// In the flow it runs NextScreen; when browsing it goes back.
    /// </summary>
    public void OnSplashButtonClick()
    {
        Debug.Assert(ScreenManager.Initialized, "Screen Manager not initialized!");
        if (nextScreen != null)
        {
            nextScreen();
        }
        else
            BackButtonSelected();
    }

    public override void OnSceneBecameVisible()
    {
        base.OnSceneBecameVisible();
    }

    public override void OnTransitionInComplete()
    {
        base.OnTransitionInComplete();
    }

    /// <summary>
    /// Resets the screen for its next showing: scrolls to the top, closes the info popup,
    /// re-enables the next button and undoes the top menu hide.
    /// </summary>
    public override void OnTransitionOutComplete()
    {
        base.OnTransitionOutComplete();
        scroller.ScrollToIndex(0, true);
        rewardInfo.Close();
        nextButton.SetActive(true);
        UpdateTopMenuHideList(false);
    }

    /// <summary>
    /// day is one-based, matching the cards' day = i + 1. The reward lookup is bounds- and
    /// null-checked, and the title is written onto the shared reward object. The "[x]" placeholder
    /// becomes the day number, so day 4 fills in 4.
    /// </summary>
    public void OpenRewardInfo(int day)
    {
        List<DailyRewardTuningData.Reward> rewards;
        dailyReward.GetRewardList(out rewards);
        List<int> claimedDays;
        dailyReward.GetClaimedDays(out claimedDays);
        GeneralReward reward = null;
        if(day - 1 < rewards.Count && day - 1 >= 0 && rewards[day - 1] != null)
        {
            reward = rewards[day - 1].Rewards;
        }

        if(reward != null)
        {
            reward.Title = LocalizationManager.GetTermTranslation("Rewards/REWARDS_DAILY_HEADER", false);
        }

        var card = rewardCards[day - 1];

        string rew = LocalizationManager.GetTermTranslation("Rewards/REWARDS_DAILY_DAY_NUM", false);
        rew = rew.Replace("[x]", day.ToString());

        // Null check in case we want to open in debug
        if(rewardInfo != null)
        {
            // A day counts as claimed when day <= claimedDays.Count. This matches the cards,
            // which treat index i as claimed when i < Count.
            rewardInfo.Init(rew, reward, day <= claimedDays.Count, card.GetRewardPosition(), card.GetRewardScale());
            // The next button stays hidden while the popup is open. CloseRewardInfo shows it again
            // only in the flow.
            nextButton.SetActive(false);
        }
    }

    public void CloseRewardInfo()
    {
        // The button is restored in the close animation's completion callback, so it does not
        // reappear while the popup is still closing.
        StartCoroutine(rewardInfo.AnimateClose(()=>{ if (nextScreen != null) nextButton.SetActive(true); }));
    }

    public override string GetDisplayName()
    {
        // The name is already translated here.
        return LocalizationManager.GetTermTranslation("Scenes/DailyReward", false);
    }

    public override bool GetLocalizeDisplayName()
    {
        return false;
    }
}
