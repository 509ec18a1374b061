using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using TMPro;
using ZendaTro;
using System;
using dalnevex.soccer;
using Analytics = dalnevex.soccer.Analytics;

/// <summary>
/// Post-match screen that walks through every queued reward in order, waiting for the player's
/// claim on each one, and then fires the ad-zone analytics before handing off to the next screen.
/// </summary>
public class UIScreen_GeneralRewards : UIScreen
{
    public class SetupParams : IModel
    {
        public SetupParams()
        {
            Id = "GeneralRewardsSetupParams";
            Rewards = new List<GeneralReward>();
            NextScreen = null;
        }

        public string Id { get; set; }
        public List<GeneralReward> Rewards;
        public Action NextScreen;
    }

    bool _IsCurrentRewardClaimed = false;
    bool _IsCurrentBundleClaimed = false;

    ItemRank _HighestRankPlayerCard = ItemRank.None;

    bool _IsScreenShown = false;
    bool _IsBonusIncluded = false;
    bool _IsCardSwiped = false;

    private const string CARD_INTRO_ANIM_NAME = "UI_GeneralRewards_5cardFrameIn";
    private const string CARD_OUTRO_ANIM_NAME = "UI_GeneralRewards_5cardFrameOut";

    Action _NextScreen;
    List<GeneralReward> _Rewards;
    List<string> _ReactionStrings;

    public GeneralRewardViewManager RewardViewManager;
    public TextMeshProUGUI RewardTitle;
    public TextMeshProUGUI ReactionTitle;
    public GameObject Background;
    public GameObject Caption;
    public GameObject[] RankTitles;
    public UnityEngine.UI.Button ClaimButton;

    protected override void Awake()
    {
        // Clearing the views before base initialization keeps leftover reward views from showing
        // on first display.
        RewardViewManager.ClearViews();
        base.Awake();
    }

    void Start()
    {
        _ReactionStrings = new List<string>();

        _ReactionStrings.Add(I2.Loc.LocalizationManager.GetTermTranslation("Uncategorized/GENERAL_REWARD_REACTION_TEXT_1", false));
        _ReactionStrings.Add(I2.Loc.LocalizationManager.GetTermTranslation("Uncategorized/GENERAL_REWARD_REACTION_TEXT_2", false));
        _ReactionStrings.Add(I2.Loc.LocalizationManager.GetTermTranslation("Uncategorized/GENERAL_REWARD_REACTION_TEXT_3", false));
    }

    public void ChangeCaptionState(bool state)
    {
        if (Caption.activeSelf != state)
        {
            Caption.SetActive(state);
        }
    }

    string RandomReactionText()
    {
        if (_ReactionStrings.Count == 0)
        {
            return String.Empty;
        }

        // Random.Range with int arguments excludes the upper bound, so the index always stays
        // within the list.
        int index = UnityEngine.Random.Range(0, _ReactionStrings.Count);
        return _ReactionStrings[index];
    }

    IEnumerator GoToNextScreen()
    {
        // The one-second delay gives the last outro animation time to play before the views are
        // cleared.
        yield return new WaitForSeconds(1f);

        // Added for analytics-ads consecutive wins, consecutive losses, consecutive prize-claim, etc, 
        // to avoid multiple ad-zone calls when this function is called two or more times 
        bool showAd = true;

        RewardViewManager.ClearViews();

        Debug.Assert(_NextScreen != null, "No next screen defined!");

        if (_NextScreen != null)
        {
            var gsm = Manager<GameStateManager>.Instance;
            var proxy = gsm.GetGameStateProxy(TeamType.User);
            var team = proxy.userTeam;

            // Added "gamesPlayedWhenInterstialViewed" variable to avoid checking advertisement 
            // conditions multiple times when this function is called multiple time.
            showAd = gamesPlayedWhenInterstialViewed != team.recentRecord.GamesPlayed;

            // Added for analytics-ads consecutive wins, consecutive losses, consecutive prize-claims, ladder rewards 
            if (showAd)
            {
                // Show ad on consecutive wins
                if (team.@recentRecord[MatchResult.Win] > 0 && team.@recentRecord[MatchResult.Win] % gsm.tuning.marketing.ConsecutiveGameWins == 0)
                {
                    var eventName = "client.adzone.XConsecutiveGameWins";
                    Analytics.SendEventWithDefaults(eventName, 0);
                }
                // Show ad on consecutive losses
                else if (team.@recentRecord[MatchResult.Loss] > 0 && team.@recentRecord[MatchResult.Loss] % gsm.tuning.marketing.ConsecutiveGameLosses == 0)
                {
                    var eventName = "client.adzone.XConsecutiveGameLosses";
                    Analytics.SendEventWithDefaults(eventName, 0);
                }

                // No zero guard here, so a grant count of 0 fires the event. With
                // ConsecutivePrizeClaims = 4, counts of 0, 4 and 8 fire it.
                if ( team.numPostMatchRewardsGranted % gsm.tuning.marketing.ConsecutivePrizeClaims == 0)
                {
                    var eventName = "client.adzone.XConsecutivePrizeClaims";
                    Analytics.SendEventWithDefaults(eventName, 0);

                    // Don't show ad-zone ad during tutorial and if the ad is already shown once 
                    if (!TutorialManagerBehaviour.IsTutorialSequenceFlowActive() && showAd)
                    {
                        InterstitialManager.Instance.RequestInterstitial();
                        // Clearing showAd keeps the ladder branch below from requesting a second
                        // interstitial in the same pass.
                        showAd = false; // Showing the ad-zone ad multiple times is not expected
                    }
                }

                // LadderRewards tuning file
                LadderReward[] possibleRewards = gsm.tuning.ladderrewards.GetRewardForNumOfPlayedGames(team.record.GamesPlayed);
                if(possibleRewards != null)
                {
                    var eventName = "client.adzone.LadderRewardClaim";
                    Analytics.SendEventWithDefaults(eventName, 0);

                    // Don't show ad-zone ad during tutorial and if the ad is already shown once 
                    if (!TutorialManagerBehaviour.IsTutorialSequenceFlowActive() && showAd)
                    {
                        InterstitialManager.Instance.RequestInterstitial();
                        showAd = false; // Showing ad-zone ad multiple times is not expected
                    }
                }

                // Recording the games-played count here means a later call for the same game count
                // skips every ad-zone event and interstitial request above.
                gamesPlayedWhenInterstialViewed = team.recentRecord.GamesPlayed;
            }
            // Runs even when showAd was false, so navigation never depends on the ad logic.
            _NextScreen();
        }
    }

    void SetTitle(string text)
    {
        if (RewardTitle != null)
        {
            RewardTitle.text = text;
            RewardTitle.transform.parent.gameObject.SetActive(!String.IsNullOrEmpty(text));
        }
    }

    void SetReactionTitle(string text)
    {
        if (ReactionTitle != null)
        {
            ReactionTitle.text = text;
        }
    }

    void PlayEffects(ParticleSystem[] effects)
    {
        if (effects != null)
        {
            foreach (var effect in effects)
            {
                effect.Play();
            }
        }
    }

    void PlayCardPackHitGroundFX()
    {
        PlayEffects(RewardViewManager.CardPackHitGroundEffects);
        AudioController.Play("GetCardPackGen");
    }

    void PlayCardPackOpennedFX()
    {
        PlayEffects(RewardViewManager.CardPackOpennedEffects);
    }

    public void ClearRewards()
    {
        _Rewards.Clear();
    }

    void PlayGroundHitParticles()
    {
        // Play after the hammer hits the ground.
        // Hack in trophies until the designers define a unified ground FX for all rewards
        GeneralReward currentReward = RewardViewManager.Reward;

        // Trophy rewards skip the generic ground particles and get their own effects in the switch
        // below.
        if (currentReward.TrophyType == TrophyRewardType.None)
        {
            RewardViewManager.PlayGroundHitParticles();
        }

        // Hack in player cards until the designers define a unified ground FX for all rewards
        switch (_HighestRankPlayerCard)
        {
            // no player cards - no specialized FX to play
            case ItemRank.None:
                if (currentReward.Currency != null)
                {
                    if (currentReward.Currency.ContainsKey(CurrencyType.Premium))
                    {
                        AudioController.Play("GetCurrencyPrem");
                    }
                    else if (currentReward.Currency.ContainsKey(CurrencyType.Standard))
                    {
                        AudioController.Play("GetCurrencySec");
                    }
                }

                switch (currentReward.TrophyType)
                {
                    case TrophyRewardType.FirstQtr:
                    case TrophyRewardType.CupFirstQtr:
                        PlayEffects(RewardViewManager.GoldTrophyEffects);
                        AudioController.Play("TrophyWinFirstSting");
                        AudioController.Play("TrophyWinFirstCheer");
                        break;
                    case TrophyRewardType.SecondQtr:
                    case TrophyRewardType.CupSecondQtr:
                        PlayEffects(RewardViewManager.SilverTrophyEffects);
                        AudioController.Play("TrophyWinSecondSting");
                        AudioController.Play("TrophyWinSecondCheer");
                        break;
                    // Third-place trophies reuse the bronze player effects.
                    case TrophyRewardType.ThirdQtr:
                    case TrophyRewardType.CupThirdQtr:
                        PlayEffects(RewardViewManager.BronzePlayerEffects);
                        AudioController.Play("TrophyWinThirdSting");
                        AudioController.Play("TrophyWinThirdCheer");
                        break;
                    case TrophyRewardType.Champion:
                    case TrophyRewardType.CupChampion:
                        PlayEffects(RewardViewManager.CupTrophyEffects);
                        AudioController.Play("CupWinStinger");
                        AudioController.Play("CupWinCheer");
                        AudioController.Play("CupWinFireworks");
                        break;
                }

                break;
            // Play Bronze player and class card FX for all bronze rank player cards in new packs
            case ItemRank.Bronze:
                PlayEffects(RewardViewManager.BronzePlayerEffects);
                AudioController.Play("GetCardClassLow");
                break;
            // Play Silver player and class card FX for all silver rank player cards in new packs
            case ItemRank.Silver:
                PlayEffects(RewardViewManager.SilverPlayerEffects);
                AudioController.Play("GetCardClassLow");
                break;
            // Play Gold player and class card FX for all gold rank player cards in new packs
            case ItemRank.Gold:
                PlayEffects(RewardViewManager.GoldPlayerEffects);
                AudioController.Play("GetCardClassLow");
                break;
            // Play Platinum player and class card FX for all platinum rank player cards in new packs
            case ItemRank.Platinum:
                PlayEffects(RewardViewManager.PlatinumPlayerEffects);
                AudioController.Play("GetCardClassMed");
                AudioController.Play("GetCardClassMedCheer");
                break;
            // Play All-Star player and class card FX for all all-star rank player cards in new packs
            case ItemRank.AllStar:
                PlayEffects(RewardViewManager.AllStarPlayerEffects);
                AudioController.Play("GetCardClassMed");
                AudioController.Play("GetCardClassMedCheer");
                break;
            // Play Super Star player and class card FX for all super star rank player cards in new packs
            case ItemRank.Superstar:
                PlayEffects(RewardViewManager.SuperStarPlayerEffects);
                AudioController.Play("GetCardClassMed");
                AudioController.Play("GetCardClassMedCheer");
                break;
            // Play Champion player and class card FX for all champion rank player cards in new packs
            case ItemRank.Champion:
                PlayEffects(RewardViewManager.ChampionPlayerEffects);
                AudioController.Play("GetCardClassHigh");
                AudioController.Play("GetCardClassHighCheer");
                break;

            // Play Legend player and class card FX for all legend rank player cards in new packs
            case ItemRank.Legend:
                PlayEffects(RewardViewManager.LegendPlayerEffects);
                AudioController.Play("GetCardClassHigh");
                AudioController.Play("GetCardClassHighCheer");
                break;
        }
    }

    void OnFinishCardPackIntro()
    {
    }

    void OnFinishCardPackOpened()
    {
        _IsCurrentBundleClaimed = true;
    }

    public bool IsScreenShown
    {
        get
        {
            return _IsScreenShown;
        }
    }

    protected override void OnSetup(IModel model, bool cachedModel)
    {
        SetupParams param = (SetupParams)model;

        _NextScreen = param.NextScreen;

        foreach (GeneralReward reward in param.Rewards)
        {
            GeneralRewardManager.Instance.Add(reward);
        }

        // _Rewards points at the manager's own list instead of a copy. Rewards from earlier setups
        // that were not yet cleared are presented too, and ClearRewards empties the manager's
        // list.
        _Rewards = GeneralRewardManager.Instance.Rewards;

        // Resetting this lets the first pack of this setup be opened. PresentRewards also resets
        // it before each bundle, so every bundle can be swiped open.
        _IsCardSwiped = false;
    }

    public override void OnTransitionInComplete()
    {
        base.OnTransitionInComplete();

        // The guard keeps repeated transition-in callbacks from starting a second PresentRewards
        // coroutine on the same list.
        if (!_IsScreenShown)
        {
            _IsScreenShown = true;
            StartCoroutine(PresentRewards());
        }
    }

    public override void OnTransitionOutComplete()
    {
        base.OnTransitionOutComplete();

        _IsScreenShown = false;
    }

    /// <summary>
    /// Leaves Undefined when the list is null or empty, which makes PlayGroundHitParticles fall
    /// back to currency and trophy FX. The comparison relies on ItemRank values rising with rank.
    /// </summary>
    void FindHighestRankPlayerCard(List<PlayerData> players)
    {
        _HighestRankPlayerCard = ItemRank.None;

        if (players == null)
        {
            return;
        }

        foreach (PlayerData player in players)
        {
            if (_HighestRankPlayerCard < player.rank)
            {
                _HighestRankPlayerCard = player.rank;
            }
        }

    }

    IEnumerator PresentRewards()
    {
        // Count is read on every pass, so rewards added to the manager while presentation is under
        // way are still shown before the list is cleared.
        for (int rewardIndex = 0; rewardIndex < _Rewards.Count; ++rewardIndex)
        {
            GeneralReward reward = _Rewards[rewardIndex];

            ChangeCaptionState(false);

            RewardViewManager.ClearViews();

            // Reset animations on claim button
            ClaimButton.animator.Play("Normal");
            ClaimButton.interactable = true;

            // This must run before the bundle and intro animations because the ground-hit FX for
            // this reward reads _HighestRankPlayerCard.
            FindHighestRankPlayerCard(reward.PlayerCards);

            // Remember whether bonus cards are included
            if (reward.BonusPlayerCards != null)
            {
                _IsBonusIncluded = true;
            }
            else
            {
                _IsBonusIncluded = false;
            }

            // Create bundle if exists.  Bundles must be handled through an additional animation step
            if (reward.BundleType != null)
            {
                // Reset before the bundle intro. OnFinishCardPackOpened sets it once the opening
                // animation completes, which ends the wait loop below.
                _IsCurrentBundleClaimed = false;
                _IsCardSwiped = false;

                // create views
                RewardViewManager.CreateBundleView(reward.BundleType);

                // start animating the new bundle in
                PlayAnimation("UI_PackOpening_In");

                // wait for user to claim
                while (!_IsCurrentBundleClaimed)
                {
                    yield return null;
                }

                // start animating the new bundle out
                StartCoroutine(StartBundleOutAnims());
            }

            // Reset before the intro so a claim tap from the previous reward cannot skip this one.
            _IsCurrentRewardClaimed = false;
            SetTitle(reward.Title);

            if (!String.IsNullOrEmpty(reward.Title))
            {
                ChangeCaptionState(true);
            }

            // Trophy rewards keep whatever reaction text is already shown. Any trophy value not
            // listed clears the title and uses the trophy reaction text.
            switch (reward.TrophyType)
            {
                case TrophyRewardType.None:
                    SetReactionTitle(RandomReactionText());
                    break;

                case TrophyRewardType.FirstQtr:
                case TrophyRewardType.SecondQtr:
                case TrophyRewardType.ThirdQtr:
                case TrophyRewardType.CupFirstQtr:
                case TrophyRewardType.CupSecondQtr:
                case TrophyRewardType.CupThirdQtr:
                case TrophyRewardType.Champion:
                case TrophyRewardType.CupChampion:
                    break;

                default:
                    SetReactionTitle(I2.Loc.LocalizationManager.GetTermTranslation("Uncategorized/GENERAL_REWARD_TROPHY_REACTION_TEXT", false));
                    SetTitle(string.Empty);
                    break;
            }

            // Create views, start animating rewards in (one after the other in the same animation)
            RewardViewManager.CreateRewardViews(reward);
            // Awaited so the claim wait below only starts after the cards have animated in.
            yield return StartCoroutine(_PlayAnimation(CARD_INTRO_ANIM_NAME));

            EventManager.Raise(new PostMatchFlowEvent.WaitForGeneralRewards(), null);
            // wait for user to claim
            while (!_IsCurrentRewardClaimed)
            {
                yield return null;
            }

            // Handle Bucks / Parts animation
            if (reward.Currency != null &&
                reward.Currency.Count > 0)
            {
                // wait for the cards to finish animating in
                while (_animationComp.IsPlaying(CARD_INTRO_ANIM_NAME))
                {
                    yield return null;
                }
                // Reused as a skip flag: a second claim tap during the currency effects stops both
                // of them early.
                _IsCurrentRewardClaimed = false;
                foreach (CurrencyType currency in reward.Currency.Keys)
                {
                    // Only positive amounts animate. Every non-premium currency starts from the
                    // standard view.
                    if (reward.Currency[currency] > 0)
                    {
                        // find the effect origin
                        Vector3 EffectOrigin = (currency == CurrencyType.Premium) ?
                                                RewardViewManager.PremiumRewardView.transform.position :
                                                RewardViewManager.StandardRewardView.transform.position;

                        // start the particle effect
                        ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().AddCurrencyAnimation(currency, EffectOrigin, reward.Currency[currency]);
                    }
                }

                // Waits for both top-menu effects, so this loop ends only once neither one is
                // still playing.
                while (ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().Purchase_Effect_Bucks.isPlaying ||
                        ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().Purchase_Effect_Gold.isPlaying)
                {
                    if (_IsCurrentRewardClaimed)
                    {
                        ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().Purchase_Effect_Bucks.Stop();
                        ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().Purchase_Effect_Gold.Stop();
                    }
                    yield return null;
                }
            }
            PlayAnimation(CARD_OUTRO_ANIM_NAME);
        }

        // The manager is cleared only after every reward is shown. Leaving early would keep the
        // rewards queued for the next setup.
        GeneralRewardManager.Instance.Clear();
        StartCoroutine(GoToNextScreen());
    }

    IEnumerator StartBundleOutAnims()
    {
        RewardViewManager.CardPackView.Enabled = false;
        // The tutorial arrow and swipeHandled are restored so the next bundle starts with the
        // arrow visible.
        packOpeningTutorial.GetComponent<CanvasGroup>().alpha = 1;
        swipeHandled = false;
        yield return null;
    }

    public void OnCardPackSwipeBegin()
    {
        var cg = packOpeningTutorial.GetComponent<CanvasGroup>();
        cg.TweenAlpha(this, 0f, 0.1f);
    }

    public void OnCardPackSwipeEnd()
    {
        // ensure tutorial arrow is back if, e.g., an incomplete swipe occured
        if (swipeHandled == false)
        {
            var cg = packOpeningTutorial.GetComponent<CanvasGroup>();
            cg.TweenAlpha(this, 1f, 0.1f);
        }
    }

    [SerializeField] private GameObject packOpeningTutorial;
    [SerializeField] private GameObject packSwipeArea;
    private bool swipeHandled = false;

    public void OnCardPackSwipe(BaseEventData eventData)
    {
        // Once the bundle-out step has disabled the pack view, further swipe events are ignored.
        if (RewardViewManager.CardPackView.Enabled == false)
            return;

        var pointerEvent = (PointerEventData)eventData;

        // ensure we're dragging the card pack
        if (pointerEvent.pointerDrag != packSwipeArea)
            return;

        // The swipe has to travel half the width of the swipe area to the right. For a 400-unit
        // wide area, that is more than 200 units.
        var swipeThreshold = pointerEvent.pointerDrag.GetComponent<RectTransform>().rect.width * 0.5f;
        var rectTransform = pointerEvent.pointerDrag.GetComponent<RectTransform>();
        Vector2 mouseDownPos;
        // Both points go into the area's local space so the distance is measured in the same units
        // as the threshold.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, pointerEvent.pressPosition, Camera.main, out mouseDownPos);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, pointerEvent.position, Camera.main, out Vector2 mousePos);
        var distance = mousePos.x - mouseDownPos.x;

        // if swipe distance passes threshold, open pack
        if (distance > swipeThreshold && _IsCardSwiped == false)
        {
            _IsCardSwiped = true;

            PlayAnimation("UI_PackOpening_openPack");
            // Marking the swipe handled keeps OnCardPackSwipeEnd from fading the tutorial arrow
            // back in.
            swipeHandled = true;

            // play bonus audio and FX for cards drawn with the bonus 
            if (_IsBonusIncluded)
            {
                AudioController.Play("BoomTextGeneric");
                PlayEffects(RewardViewManager.BonusRewardEffects);
            }
        }
    }

    public void OnClickClaimReward()
    {
        // Extra taps after a claim are ignored until PresentRewards resets the flag. The button
        // stays non-interactable until the next reward enables it again.
        if (!_IsCurrentRewardClaimed)
        {
            _IsCurrentRewardClaimed = true;
            ClaimButton.interactable = false;
        }
    }

    /// <summary>
    /// Starts at 0, so right after launch a team with 0 recent games gets no ad-zone events until
    /// it plays a game.
    /// </summary>
    private int gamesPlayedWhenInterstialViewed = 0;

    [ContextMenu("DisplayReward")]
    public void DisplayDebugReward()
    {
        GeneralReward dummyReward = new GeneralReward()
        {
            Currency = new Dictionary<CurrencyType, int>() { { CurrencyType.Premium, (100) } }
        };

        SetupParams setup = new SetupParams();
        setup.Rewards = new List<GeneralReward>() { dummyReward };

        Setup(setup);

        // Called directly because OnTransitionInComplete never runs here. _IsScreenShown is not
        // set, so a later transition could start a second presentation.
        StartCoroutine(PresentRewards());
    }
}
