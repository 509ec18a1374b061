/*
 * Drives the main screen for the tournament selected in the tournament manager. It shows points,
 * place, reward tier, matches left, remaining time and the current tier's rewards, and sends the
 * play button either to a match or to reward claiming. OnSetup refreshes the tournament and
 * requests a fresh leaderboard, showing "--" placeholders behind loading masks until
 * OnLeaderboardsLoaded fills in real values. The tier reward spots are filled once both the scene
 * is visible and the leaderboard has loaded, whichever happens second. While the tournament is
 * unfinished, OnRepeat refreshes time and state once a second, and OnSceneBecameInvisible stops it
 * and returns docked reward cards.
 */
using dortelor.tech;
using dortelor.tech.ui;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ZendaTro;

public class UIScreen_TournamentMain : UIScreen
{
    /// <summary>
    /// Assigned in OnSetup. Every method except GetDisplayName reads SelectedTournament through it
    /// without a null check, so they rely on OnSetup having run first.
    /// </summary>
    private ITournamentManager _TournamentManager = null;

    [SerializeField] private TextMeshProUGUI GamesLeft = null;
    [SerializeField] private TextMeshProUGUI TimeLeft = null;
    [SerializeField] private TextMeshProUGUI CurrentPlace = null;
    [SerializeField] private TextMeshProUGUI CurrentPoints = null;
    [SerializeField] private TextMeshProUGUI RewardTier = null;
    [SerializeField] private GameObject RewardsContainer = null;
    [SerializeField] private GameObject GamesLeftContainer = null;
    [SerializeField] private GameObject GamesUnlimitedContainer = null;
    [SerializeField] private Button PlayButton = null;
    [SerializeField] private TextMeshProUGUI PlayButtonText = null;

    [SerializeField] private TournamentRewardSpot[] RewardSpot_One;
    [SerializeField] private TournamentRewardSpot[] RewardSpot_Two;
    [SerializeField] private TournamentRewardSpot[] RewardSpot_Three;
    [SerializeField] private TournamentRewardSpot[] RewardSpot_Four;
    [SerializeField] private TournamentRewardSpot[] RewardSpot_Five;
    [SerializeField] private TournamentRewardSpot[] RewardSpot_Six;
    /// <summary>
    /// Maps a reward count from 1 to 6 to the group of spots laid out for exactly that many
    /// rewards. It is built in Awake from the six serialized arrays.
    /// </summary>
    private hhDictionary<int, TournamentRewardSpot[]> _rewardSpots;
    [SerializeField] private TournamentLoadingMask[] LoadingMasks;
    [SerializeField] private TournamentBannerImage BannerImage;

    [SerializeField] private GameObject CompletedContainer;
    [SerializeField] private TextMeshProUGUI CompletedText;

    /// <summary>
    /// Cards docked into reward spots by TrySetCurrentTierRewards. OnSceneBecameInvisible returns
    /// them and empties the list, which the fill step asserts before adding more.
    /// </summary>
    private List<CardProxy> _activeCards;
    private bool _sceneVisible = false;
    /// <summary>
    /// Makes sure the reward spots are filled at most once per OnSetup. OnSetup resets it to false,
    /// and TrySetCurrentTierRewards sets it to true.
    /// </summary>
    private bool _setTierRewards = false;
    /// <summary>
    /// Set by OnLeaderboardsLoaded. OnSceneBecameVisible passes it on as validData, so rewards are
    /// only drawn from loaded data.
    /// </summary>
    private bool _leaderboardRequestComplete = false;

    /// <summary>
    /// Builds the count-to-spots map, resets the flags, and hands each loading mask this screen as
    /// owner before the base Awake runs.
    /// </summary>
    protected override void Awake()
    {
        _rewardSpots = new hhDictionary<int, TournamentRewardSpot[]>();
        _rewardSpots.Add(1, RewardSpot_One);
        _rewardSpots.Add(2, RewardSpot_Two);
        _rewardSpots.Add(3, RewardSpot_Three);
        _rewardSpots.Add(4, RewardSpot_Four);
        _rewardSpots.Add(5, RewardSpot_Five);
        _rewardSpots.Add(6, RewardSpot_Six);

        _activeCards = new List<CardProxy>();
        _sceneVisible = false;
        _setTierRewards = false;
        _leaderboardRequestComplete = false;

        for (int num = 0; num < LoadingMasks.Length; ++num)
        {
            LoadingMasks[num].SetOwner(this);
        }
        BannerImage.OnAwake();

        base.Awake();
    }

    private void UpdateLoadingMasks(bool active)
    {
        for (int num = 0; num < LoadingMasks.Length; ++num)
        {
            LoadingMasks[num].SetActive(active);
        }
    }

    /// <summary>
    /// Redraws points, place and tier. With validData false, each value becomes "--", so stale
    /// numbers are not shown while the leaderboard request is pending.
    /// </summary>
    private void UpdateLeaderboardState(bool validData)
    {
        ITournament tournament = _TournamentManager.SelectedTournament;

        // Points - always show even if invalid data
        if (CurrentPoints != null)
        {
            if (validData)
            {
                // Picks the singular or plural term from the count. For example, 1 point fills
                // "[a]" with "1" and "[b]" with the singular term, while 0 or 5 points use the
                // plural term.
                int points = tournament.TotalPoints;

                string termPlural = null;
                if(points == 1)
                {
                    termPlural = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_POINT_SINGULAR");
                }
                else
                {
                    termPlural = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_POINT_PLURAL");
                }
                string pointsToDisplay = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_MAIN_SCREEN_POINTS");
                pointsToDisplay = pointsToDisplay.Replace("[a]", points.ToString());
                pointsToDisplay = pointsToDisplay.Replace("[b]", termPlural);

                CurrentPoints.text = pointsToDisplay;
            }
            else
            {
                // The placeholder always uses the plural term, because there is no count to agree
                // with.
                string termPlural = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_POINT_PLURAL");
                string pointsToDisplay = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_MAIN_SCREEN_POINTS");
                pointsToDisplay = pointsToDisplay.Replace("[a]", "--");
                pointsToDisplay = pointsToDisplay.Replace("[b]", termPlural);

                CurrentPoints.text = pointsToDisplay;
            }
        }

        // Place
        if (CurrentPlace != null)
        {
            int place = tournament.Place;
            // A place of zero or less is treated as unranked and shown as "--", even when the data
            // is valid.
            if (validData && place > 0)
            {
                CurrentPlace.text = Utilities.OrdinalLocalized(place);
            }
            else
            {
                CurrentPlace.text = "--";
            }
        }

        // Tier
        if (RewardTier != null)
        {
            if (validData && !string.IsNullOrEmpty(tournament.RewardTierKey))
            {
                RewardTier.text = TournamentUtil.GetFormattedRewardTierNumbers(tournament.RewardTierKey);
            }
            else
            {
                RewardTier.text = "--";
            }
        }

        // Rewards are only drawn here if the data is valid, the scene is visible and the spots
        // have not been filled yet.
        TrySetCurrentTierRewards(validData);
    }

    /// <summary>
    /// Completion callback handed to UpdateLeaderboard. It marks the data as loaded, hides the
    /// masks and redraws with real values. If the screen is already visible, this also fills the
    /// tier rewards.
    /// </summary>
    private void OnLeaderboardsLoaded()
    {
        _leaderboardRequestComplete = true;
        UpdateLoadingMasks(false);
        UpdateLeaderboardState(true);
    }

    protected override void OnSetup(IModel model, bool cachedModel)
    {
        // The model must be an ITournamentManager with a selected tournament, as the asserts below
        // require.
        _TournamentManager = (ITournamentManager)model;
        Debug.Assert(_TournamentManager != null);
        Debug.Assert(_TournamentManager.SelectedTournament != null);

        // Cleared so the reward spots can be filled again for this setup.
        _setTierRewards = false;

        ITournament tournament = _TournamentManager.SelectedTournament;
        tournament.Refresh();

        // Request latest leaderboard information in case we've been sitting here for a while.
        _leaderboardRequestComplete = false;
        tournament.UpdateLeaderboard(OnLeaderboardsLoaded);
        UpdateLoadingMasks(true);
        UpdateLeaderboardState(false);

        // Games Left
        if (GamesLeft != null)
        {
            // Written regardless of type; which container is visible decides whether the count is
            // seen.
            GamesLeft.text = tournament.MatchesLeft.ToString();
        }

        if (GamesLeftContainer != null)
        {
            // Limited and unlimited tournaments each enable their own container. A tournament of
            // any other type leaves both hidden.
            GamesLeftContainer.SetActive(tournament.Type == TournamentType.LimitedMatches);
        }

        if (GamesUnlimitedContainer != null)
        {
            GamesUnlimitedContainer.SetActive(tournament.Type == TournamentType.UnlimitedMatches);
        }

        // Passes false because the tournament was already refreshed above, so this call only draws
        // time, button state and texts.
        UpdateTime(false);

        // Banner
        StartCoroutine(BannerImage.Set(tournament.BannerName));

        // Start LiveOps timer if applicable
        bool isFinished = TournamentUtil.GetIsFinished(tournament);
        if (!isFinished)
        {
            // The first call comes at once and then every second after that. OnRepeat cancels the
            // timer itself once the tournament is finished.
            InvokeRepeating("OnRepeat", 0, 1);
        }
    }

    /// <summary>
    /// Takes the first entry of GetRewardTierRewards(true, 6) as the player's current tier and
    /// fills only the spot group whose key equals that tier's reward count; all other groups are
    /// hidden. Example: a tier with 3 rewards fills group 3 with spot indices 0, 1, 2 and hides
    /// groups 1, 2, 4, 5 and 6. With no tier, or a count of 0 or above 6, no group matches, so all
    /// six are hidden.
    /// </summary>
    private void TrySetCurrentTierRewards(bool validData)
    {
        if (!_setTierRewards && _sceneVisible && validData)
        {
            ITournament tournament = _TournamentManager.SelectedTournament;

            ITournamentRewards currentTier = null;
            List<ITournamentRewards> rewardTierRewards = tournament.GetRewardTierRewards(true, 6);

            int rewardCount = 0;
            if (rewardTierRewards != null && rewardTierRewards.Count > 0)
            {
                currentTier = rewardTierRewards[0];
                if (currentTier != null)
                {
                    rewardCount = currentTier.Count;
                }
            }

            Debug.Assert(rewardCount <= 6, "Tournament Main screen cannot support " + rewardCount + " rewards! Max is " + 6 + "!");
            Debug.Assert(_activeCards.Count == 0, "Leaking " + _activeCards.Count + " Player cards!");

            for (int num = 0; num < 6; ++num)
            {
                int currentNum = num + 1;
                // Keys 1 to 6 were all added in Awake, so this lookup is covered for every loop
                // value.
                TournamentRewardSpot[] rewardSpots = _rewardSpots[currentNum];
                if (currentNum == rewardCount)
                {
                    for (int spotNum = 0; spotNum < rewardSpots.Length; ++spotNum)
                    {
                        TournamentRewardSpot spot = rewardSpots[spotNum];
                        bool usedRewardSpot;
                        // The spot reports through usedRewardSpot whether it received a reward.
                        // Only the cards of spots that did are tracked for return.
                        spot.Set(currentTier, spotNum, out usedRewardSpot);
                        if (usedRewardSpot)
                        {
                            _activeCards.Add(spot.Card);
                        }
                    }
                }
                else
                {
                    foreach (TournamentRewardSpot spot in rewardSpots)
                    {
                        spot.gameObject.SetActive(false);
                    }
                }
            }
            // Set even when no group was filled, so there is no retry until the next OnSetup.
            _setTierRewards = true;
        }
    }

    /// <summary>
    /// Called with true from OnRepeat, which refreshes the model first, and with false from
    /// OnSetup.
    /// </summary>
    private void UpdateTime(bool refreshModel)
    {
        ITournament tournament = _TournamentManager.SelectedTournament;
        if (refreshModel)
        {
            // Update the date here in case the Tournament is over so we can prompt player to claim their rewards then start a new Tournament.
            TournamentCompletionState prevStatus = tournament.State;
            // State is captured before Refresh, so the change to Finished is detected on exactly
            // one tick.
            tournament.Refresh();

            // If status transitions to Finished, force a leaderboard refresh.
            if (prevStatus != tournament.State && tournament.State == TournamentCompletionState.Finished)
            {
                tournament.UpdateLeaderboard(OnLeaderboardsLoaded, true);
                UpdateLoadingMasks(true);
                UpdateLeaderboardState(false);
            }
        }

        // Finalizing state will show content from server that isn't valid, which is why we force player to wait until state transitions to Finished.
        PlayButton.interactable = (tournament.State != TournamentCompletionState.Finalizing);

        if (TimeLeft != null)
        {
            // This text is replaced again below when the state is Finished.
            TimeLeft.text = TournamentUtil.GetModelTime(tournament);
        }

        // Toggle completion state text containers
        CompletedContainer.SetActive(tournament.State == TournamentCompletionState.Finalizing || tournament.State == TournamentCompletionState.Finished);

        // Finalizing puts the same message on the button and the completion text. Finished shows
        // zero time and a claim or end label. Every other state shows the Next label.
        switch(tournament.State)
        {
            case TournamentCompletionState.Finalizing:
                {
                    string finalizingMsg = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_FINALIZING");
                    if(PlayButtonText != null)
                    {
                        PlayButtonText.text = finalizingMsg;
                    }

                    if(CompletedText != null)
                    {
                        CompletedText.text = finalizingMsg;
                    }
                }
                break;
            case TournamentCompletionState.Finished:
                {
                    // Don't show time when finished
                    if (TimeLeft != null)
                    {
                        // TimeSpan.Zero formats as "00:00:00".
                        TimeLeft.text = (System.TimeSpan.Zero).ToString();
                    }

                    if (CompletedText != null)
                    {
                        CompletedText.text = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_COMPLETED");
                    }

                    if (PlayButtonText != null)
                    {
                        // An empty reward tier key means there is nothing to claim, so the button
                        // offers to end the event instead.
                        if(string.IsNullOrEmpty(tournament.RewardTierKey))
                        {
                            PlayButtonText.text = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_SELECT_STATUS_END_EVENT");
                        }
                        else
                        {
                            PlayButtonText.text = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_SELECT_STATUS_CLAIM_REWARD");
                        }

                    }
                }
                break;
            default:
                {
                    if(PlayButtonText != null)
                    {
                        PlayButtonText.text = LocalizationManager.GetTermTranslation("Buttons/FE_Next");
                    }
                }
                break;
        }
        
    }

    private void OnRepeat()
    {
        // Time and state are redrawn before the finished check, so the final state is displayed
        // before the timer stops.
        UpdateTime(true);

        bool isFinished = TournamentUtil.GetIsFinished(_TournamentManager.SelectedTournament);
        if (isFinished)
        {
            CancelInvoke("OnRepeat");
        }
    }

    protected override void OnBackButtonUndefined()
    {
        ScreenManager.Instance.GoBackToScreen(Scenes.PlayMode);
    }

    public void OnClickLeaderboardButton()
    {
        ScreenManager.Instance.GoToLeaderboard(_TournamentManager);
    }

    public void OnClickRewardsButton()
    {
        ScreenManager.Instance.GoToSelectedTournamentRewards(_TournamentManager, true);
    }

    /// <summary>
    /// A Finished tournament is claimed through Complete. A Finalizing one does nothing, since its
    /// button is also made non-interactive in UpdateTime. Every other state opens the main screen
    /// in tournament mode.
    /// </summary>
    public void OnClickPlayButton()
    {
        TournamentCompletionState tournamentState = _TournamentManager.SelectedTournament.State;
        if (tournamentState == TournamentCompletionState.Finished)
        {
            // Captured by the completion callback below, which fills it before the rewards are
            // shown.
            List<GeneralReward> rewards = new List<GeneralReward>();

            // Setup waiting spinner
            bool waitingForResult = true;
            // The spinner polls this delegate. It closes once the Complete callback clears
            // waitingForResult, which happens first on both success and error.
            ModalDialog_WaitingSpinner.WatingFinished callback = delegate
            {
                return !waitingForResult;
            };
            ModalDialogManager.Instance.ShowWaitingSpinnerDialog(callback);

            _TournamentManager.SelectedTournament.Complete((int error, GeneralReward tierReward) =>
            {
                waitingForResult = false;

                // An error code of 0 means the claim succeeded.
                if (error == 0)
                {
                    // Optional add tier reward
                    if (tierReward != null)
                    {
                        rewards.Add(tierReward);
                    }

                    // Disable buttons until Claim completes. We will reactivate after. BackButtonSelected calls to poll when we close the Rewards screens.
                    ScreenManager.Instance.SetTopMenuButtonsState(UIOverlay_TopMenu.ButtonType.All, UIOverlay_TopMenu.ButtonState.NonInteractive);
                    // Turned back on by ShowRewards, along with the top menu, after the reward
                    // screen is requested.
                    PlayButton.interactable = false;

                    // Add trophy if 1st place
                    if (_TournamentManager.SelectedTournament.Place == 1)
                    {
                        // Desired result: +1 Trophy of type RewardEvent. Specify each piece of info to it doesn't affect the other generic Trophy entries
                        GeneralReward generalReward = new GeneralReward();
                        generalReward.TrophyType = ZendaTro.TrophyRewardType.Tournament;
                        generalReward.TrophyModelName = _TournamentManager.SelectedTournament.TrophyModelName;
                        hhDictionary<TournamentTrophyColorType, ColorData> colors = _TournamentManager.SelectedTournament.Colors;
                        // The Colors map must contain both the Primary and Secondary keys, or
                        // these lookups fail.
                        generalReward.TrophyModelPrimaryColor = colors[TournamentTrophyColorType.Primary];
                        generalReward.TrophyModelSecondaryColor = colors[TournamentTrophyColorType.Secondary];

                        // Localize Won Message
                        string wonTrophyMessage = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_PLAYER_WIN");
                        // The "[x]" placeholder in the win message is filled with the tournament
                        // title.
                        wonTrophyMessage = wonTrophyMessage.Replace("[x]", _TournamentManager.SelectedTournament.Title);
                        generalReward.Title = wonTrophyMessage;

                        // Insert at front so it's first reward given.
                        rewards.Insert(0, generalReward);
                    }

                    // Get Rewards Screen in return
                    StartCoroutine(ShowRewards(rewards));
                }
                else
                {
                    string title = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_REWARDS_UNAVAILABLE_TITLE");
                    string message = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_REWARDS_UNAVAILABLE_MESSAGE");

                    // This indicates that the player likely has been waiting on this screen for a long time
                    // and the Tournament has ended and been cleaned up by the server.
                    // Available options are to never bring up this dialog and force the player out of the
                    // Tournament - or - Ask the player to get offline / toggle app to refresh tournaments.
                    // We will pursue the 2nd option so they don't lose their rewards.
                    MessageBoxConfig boxConfig = new MessageBoxConfig(
                        title,
                        message,
                        MessageBoxConfig.ButtonConfig.Accept,
                        delegate (MessageBoxConfig.Button button)
                        {
                            // Back to Tournament Main screen to "refresh" model and attempt request to claim again
                            BackButtonSelected();
                        },
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        MessageBoxConfig.Size.Normal,
                        true,
                        true,
                        false,
                        "RewardsNotAvailable",
                        0,
                        MessageBoxConfig.Button.Close);
                    boxConfig.LocalizeText();

                    ShowMessageBoxEvent showMessageBox = new ShowMessageBoxEvent(boxConfig);
                    // The message box is shown by raising an event rather than by calling a dialog
                    // directly. Its accept handler calls BackButtonSelected.
                    EventManager.Raise(showMessageBox);
                }
            });
        }
        else if(tournamentState != TournamentCompletionState.Finalizing)
        {
            // Replaces this screen with the main screen set to the tournament state, adding this
            // screen to the back history.
            ScreenManager.Instance.ShowScreen<UIScreen_Main>(
                DEFAULT_TRANSITION_IN,
                DEFAULT_TRANSITION_OUT,
                delegate (UIScreen_Main ScreenMain)
                {
                    ScreenMain.Setup(new UIScreen_Main.SetupParams(UIScreen_Main.MainScreenState.Tournament));
                },
                doReplace: true,
                additiveTransition: false,
                previousScreenBehaviour: PreviousScreenBehaviour.Add);
        }
    }

    /// <summary>
    /// Builds a tutorial dialog from the tournament's infographic, using the tournament Id as the
    /// dialog name. After opening it, the coroutine yields one frame at a time until closedCB
    /// clears waiting.
    /// </summary>
    private IEnumerator ShowTournamentDialog()
    {
        ITournament model = _TournamentManager.SelectedTournament;
        TournamentInfographic infographic = model.Infographic;

        TutorialDialogData dialogData = new TutorialDialogData();
        dialogData.Title = infographic.Title;
        dialogData.TopMessage = infographic.TopMessage; ;
        dialogData.ButtonText = infographic.ButtonText;
        dialogData.Image = infographic.Image;
        dialogData.LeftSlotMessage = "FE_EVENTS_PLAY";
        dialogData.MidSlotMessage = "FE_EVENTS_EARN_POINTS";
        dialogData.RightSlotMessage = "FE_EVENTS_WIN_PRIZES";

        string dialogName = model.Id;

        bool waiting = true;
        ModalDialogManager.TutorialInitParams initParams = new ModalDialogManager.TutorialInitParams(dialogData, dialogName);
        initParams.closedCB = delegate
        {
            Debug.Log("ZZZZZZZZZZZzZZZZZZZZZZ");
            waiting = false;
        };
        initParams.locCategory = "Tournaments/";
        initParams.bottomMsgLocalized = true;

        // Get Point Terms
        string locBottomMsg = LocalizationManager.GetTermTranslation("Tournaments/" + infographic.BottomMessage);
        string locPointPlural = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_POINT_PLURAL");
        string locPointSingular = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_POINT_SINGULAR");
        // The point map must contain Win, Loss and Draw, since all three are indexed below.
        hhDictionary<MatchResult, int> pointMap = model.PointMap;

        // Update Text
        locBottomMsg = locBottomMsg.Replace("[x]", pointMap[MatchResult.Win].ToString());
        locBottomMsg = locBottomMsg.Replace("[y]", pointMap[MatchResult.Loss].ToString());
        locBottomMsg = locBottomMsg.Replace("[z]", pointMap[MatchResult.Draw].ToString());

        locBottomMsg = locBottomMsg.Replace("[a]", pointMap[MatchResult.Win] == 1 ? locPointSingular : locPointPlural);
        locBottomMsg = locBottomMsg.Replace("[b]", pointMap[MatchResult.Loss] == 1 ? locPointSingular : locPointPlural);
        locBottomMsg = locBottomMsg.Replace("[c]", pointMap[MatchResult.Draw] == 1 ? locPointSingular : locPointPlural);

        dialogData.BottomMessage = locBottomMsg;
        ModalDialogManager.Instance.ShowTutorialDialog(initParams);

        while(waiting)
        {
            yield return null;
        }
    }

    public void OnClickInfographicButton()
    {
        StartCoroutine(ShowTournamentDialog());
    }

    /// <summary>
    /// Waits 0.6 seconds before handing off to the reward screen. It then re-enables the play
    /// button and top menu that the Complete callback disabled.
    /// </summary>
    private IEnumerator ShowRewards(List<GeneralReward> rewards)
    {
        bool validRewardCount = rewards.Count > 0;

        Debug.Assert(validRewardCount, string.Format("Attempting to show {0} rewards!", rewards.Count));

        yield return new WaitForSeconds(0.6f);

        GivePossibleRewards(rewards);

        // Re-enable now that rewards screens are going to be shown or move to next screen
        PlayButton.interactable = true;
        ScreenManager.Instance.SetTopMenuButtonsState(UIOverlay_TopMenu.ButtonType.All, UIOverlay_TopMenu.ButtonState.Interactive);
    }

    /// <summary>
    /// nextScreen tries the tournament mode screen and falls back to the home screen. A non-empty
    /// list first shows the general rewards screen, with nextScreen as its continuation. An empty
    /// list runs nextScreen directly.
    /// </summary>
    private void GivePossibleRewards(List<GeneralReward> rewards)
    {
        Debug.Assert(rewards.Count > 0, string.Format("Attempting to show {0} rewards!", rewards.Count));

        Action nextScreen = delegate
        {
            bool success = TournamentUtil.TryGoToTournamentModeScreen(PreviousScreenBehaviour.NoAdd);
            if (!success)
            {
                ScreenManager.Instance.GoHome();
            }
        };

        if (rewards.Count > 0)
        {
            ScreenManager.Instance.ShowScreen<UIScreen_GeneralRewards>(
                DEFAULT_TRANSITION_IN,
                DEFAULT_TRANSITION_OUT,
                delegate (UIScreen_GeneralRewards screen)
                {
                    UIScreen_GeneralRewards.SetupParams menuParams = new UIScreen_GeneralRewards.SetupParams();
                    menuParams.NextScreen = nextScreen;
                    menuParams.Rewards.AddRange(rewards);
                    screen.Setup(menuParams);
                },
                true, true, PreviousScreenBehaviour.NoAdd);
        }
        else
        {
            nextScreen();
        }
    }

    /// <summary>
    /// Retries the reward fill with the loaded flag. This covers the case where the leaderboard
    /// arrived before the scene became visible.
    /// </summary>
    public override void OnSceneBecameVisible()
    {
        _sceneVisible = true;
        TrySetCurrentTierRewards(_leaderboardRequestComplete);
    }

    public override void OnSceneBecameInvisible()
    {
        // In case transition out before OnLeaderboardsLoaded event...
        UpdateLoadingMasks(false);

        // The repeat timer is cancelled only while the tournament is unfinished.
        bool isFinished = TournamentUtil.GetIsFinished(_TournamentManager.SelectedTournament);
        if (!isFinished)
        {
            CancelInvoke("OnRepeat");
        }

        // Docked cards go back to their manager, and the list is emptied so the next fill passes
        // its empty-list assertion.
        foreach (CardProxy card in _activeCards)
        {
            card.ReturnDockedCardToManager();
        }
        _activeCards.Clear();

        BannerImage.Clear();

        _sceneVisible = false;
    }

    /// <summary>
    /// Returns false because GetDisplayName returns the tournament's own title, or the base name
    /// when there is no title.
    /// </summary>
    public override bool GetLocalizeDisplayName()
    {
        return false;
    }

    /// <summary>
    /// Falls back to the base name when there is no manager, no selected tournament, or an empty
    /// title.
    /// </summary>
    public override string GetDisplayName()
    {
        string title = string.Empty;
        if (_TournamentManager != null && _TournamentManager.SelectedTournament != null)
        {
            title = _TournamentManager.SelectedTournament.Title;
        }

        if(string.IsNullOrEmpty(title))
        {
            title = base.GetDisplayName();
        }

        return title;
    }
}
