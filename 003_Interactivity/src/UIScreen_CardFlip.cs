/*
 * Drives the post-match card-pick screen. OnSetup stores the result, rewards, game type and
 * follow-up action from a SetupParams model. Each time a transition in completes, the intro
 * animation replays, and card clicks are accepted only after the intro-finished flag is set.
 * Picking a card plays a select animation on it and a falling animation on the others. When the
 * selection completes, a one-entry screen flow shows the general rewards screen using the stored
 * rewards. A static helper builds the navigation action for each game type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using ZendaTro;
using I2.Loc;
using LocalizationManager = I2.Loc.LocalizationManager;
using dalnevex.soccer;

public class UIScreen_CardFlip : UIScreen
{
    /// <summary>
    /// Setup model for this screen; a default instance describes a won quick match with no rewards
    /// and no follow-up action.
    /// </summary>
    public class SetupParams : IModel
    {
        public MatchResult               Result;
        public GeneralReward    PostMatchRewards;

        public Action       NextScreen;
        public GameType      Type;

        public SetupParams()
        {
            Id = "CardFlipSetupParams";

            Result = MatchResult.Win;
            PostMatchRewards = null;

            NextScreen  =   null;
            Type = GameType.QUICK_MATCH;
        }

        public string Id
        {
            set;
            get;
        }
    }

    private const string INTRO_ANIM_NAME    = "UI_CardFlip_intro";
    private const string OUTRO_ANIM_NAME    = "UI_CardFlip_outro";
    private const string CARD_SELECT_ANIM_NAME = "UI_CardFlip_CardSelect";
    private const string CARD_FALLING_ANIM_NAME = "UI_CardFlip_CardFall";
	
    /// <summary>
    /// Rewards handed in by OnSetup; ShowRewards fills in their bundle, pack type and title before
    /// passing them on.
    /// </summary>
    GeneralReward _PostMatchRewards;
    private MatchResult _MatchResult;
    /// <summary>
    /// Must be true for a click to count; it is cleared when the intro starts and when a card is
    /// picked, and set by OnCardIntroAnimFinished.
    /// </summary>
    private bool _IsCardIntroAnimFinishded;
    private bool _IsCardSelectedAnimFinished;
    CardProxy SelectedCard;
    private GameType _GameType;

    private Action _NextScreen;

    public List<CardProxy> RewardCards;
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Descripition;

    public GameObject[] NumberTitles;

    public override void BackButtonSelected()
    {
		Debug.Assert(false, "Is this functionality even needed!? Please see Morgan if you encounter this!");
		ScreenManager.Instance.SetTopMenuButtonsState(UIOverlay_TopMenu.ButtonType.All, UIOverlay_TopMenu.ButtonState.NonInteractive);

    }

    protected override void Awake()
    {
        base.Awake();
        // Every reward card is wired to CardClick once at Awake. The local copy gives each lambda
        // its own card, and the lambda ignores its own argument.
        foreach (CardProxy card in RewardCards)
        {
            CardProxy delegateCard = card;
            card.Setup((a) => CardClick(delegateCard));
        }
    }

    private void Start()
    {
        // Plays the outro clip on start and fills the title and description from I2 localization
        // terms.
        animation.Play(OUTRO_ANIM_NAME);
        Title.text = LocalizationManager.GetTermTranslation("Rewards/REWARD_POSTGAME_PICKPACK");
        Descripition.text = LocalizationManager.GetTermTranslation("Rewards/REWARDS_LUCKYPACK_DESCRIPTION");
    }

    protected override void OnSetup(IModel model, bool cachedModel)
    {
        // The cast throws if the model is not a SetupParams.
        SetupParams setupModel = (SetupParams) model;

        _MatchResult        = setupModel.Result;
        _PostMatchRewards   = setupModel.PostMatchRewards;

        _GameType = setupModel.Type;

        _NextScreen = setupModel.NextScreen;

        // Count badges appear only when more than one player card was rewarded; with 3 cards each
        // badge reads "X3", and with 0 or 1 card they are hidden.
        if (NumberTitles != null && setupModel.PostMatchRewards.PlayerCards != null)
        {
            foreach (var numberTitle in NumberTitles)
            {
                if (setupModel.PostMatchRewards.PlayerCards.Count > 1)
                {
                    numberTitle.SetActive(true);
                    var titleText = numberTitle.GetComponentInChildren<TextMeshProUGUI>();
                    if (titleText != null)
                    {
                        titleText.text = string.Format("X{0}", setupModel.PostMatchRewards.PlayerCards.Count.ToString());
                    }
                }
                else
                {
                    numberTitle.SetActive(false);
                }
            }
        }
    }

    public override void OnTransitionOutComplete()
    {
        base.OnTransitionOutComplete();

        animation.Play(OUTRO_ANIM_NAME);
    }

    private void OnCardIntroAnimFinished()
    {
        _IsCardIntroAnimFinishded = true;
    }

    /// <summary>
    /// Resetting the intro flag here locks out clicks until the intro animation reports that it has
    /// finished.
    /// </summary>
    public override void OnTransitionInComplete ()
    {
        _IsCardIntroAnimFinishded = false;
        _IsCardSelectedAnimFinished = true;
        animation.Play(INTRO_ANIM_NAME);
    }

    public void CardClick(CardProxy card)
    {
        // Both flags must be set; StartCardSelectAnimation clears the intro flag at once, so only
        // the first click after the intro is taken.
        if(_IsCardIntroAnimFinishded && _IsCardSelectedAnimFinished)
        {
            SelectedCard = card;
            StartCardSelectAnimation();
        }
    }

    private void StartCardSelectAnimation()
    {
        _IsCardIntroAnimFinishded = false;
        // The animations play on each card's parent transform, not on the card itself.
        SelectedCard.transform.parent.animation.Play(CARD_SELECT_ANIM_NAME);

        foreach(CardProxy card in RewardCards)
        {
            if(card != SelectedCard)
            {
                card.transform.parent.animation.Play(CARD_FALLING_ANIM_NAME);
            }
        }
    }

    public void OnCardSelectComplete()
    {
        // Marks the selection finished and moves straight on to the general rewards screen.
        _IsCardSelectedAnimFinished = true;

        GoToGeneralRewards();
    }

    /// <summary>
    /// Builds the action that leaves the reward flow for the given game type. Each action opens its
    /// screen with PreviousScreenBehaviour.Add and then runs addedAction if one was given. Unlisted
    /// types behave like QUICK_MATCH.
    /// </summary>
    public static Action GetNextScreenByGameType(GameType gameType, Action addedAction = null)
    {
        Action retAction = null;

        switch (gameType)
        {
            case GameType.QUICK_MATCH:
                retAction = () =>
                {
                    ScreenManager.Instance.ShowScreen<UIScreen_PlayMode>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, null, true, false, PreviousScreenBehaviour.Add);

                    if (addedAction != null)
                    {
                        addedAction();
                    }
                };
                break;
            case GameType.DAILY_TROPHY:
                retAction = () =>
                {
                    ScreenManager.Instance.ShowScreen<UIScreen_DailyTrophy>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, null, true, false, PreviousScreenBehaviour.Add);

                    if (addedAction != null)
                    {
                        addedAction();
                    }
                };
                break;
            case GameType.CUP_MODE:
                retAction = () =>
                {
                    ScreenManager.Instance.ShowScreen<UIScreen_Ladder>(
                            DEFAULT_TRANSITION_IN, 
                            DEFAULT_TRANSITION_OUT, 
                            (screen => 
                            {
                                // The ladder screen is set up with the cup view model fetched from
                                // InterfaceInjector when the screen is shown, not when the action
                                // is built.
                                UIScreen_Ladder.SetupParams screenSetupParams = new UIScreen_Ladder.SetupParams(InterfaceInjector.GetInterface<ICupViewModel>());
                                screen.Setup(screenSetupParams);
                            }),
                            true,
                            false,
                            PreviousScreenBehaviour.Add);

                    if (addedAction != null)
                    {
                        addedAction();
                    }
                };
                break;
            case GameType.TOURNAMENT:
                retAction = () =>
                {
                    ScreenManager.Instance.GoToSelectedTournament(TournamentManager.Instance(), PreviousScreenBehaviour.Add);

                    if (addedAction != null)
                    {
                        addedAction();
                    }
                };
                break;
            default:
                retAction = () =>
                {
                    ScreenManager.Instance.ShowScreen<UIScreen_PlayMode>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, null, true, false, PreviousScreenBehaviour.Add);

                    if (addedAction != null)
                    {
                        addedAction();
                    }
                };
                break;
        }
        return retAction;
    }

    private void GoToGeneralRewards()
    {
        // A flow for the stored game type gets one entry, the rewards screen, and is then shown.
        ScreenFlowControl screenFlow = new ScreenFlowControl(_GameType);
        screenFlow.PushEntry(ShowRewards());
        screenFlow.ShowAllScreens();
    }

    /// <summary>
    /// Returns a flow step that receives the next step as next and passes it to the rewards screen
    /// as its NextScreen, so the flow continues after the rewards.
    /// </summary>
    private ScreenFlowControl.Screen ShowRewards()
    {
        return (next) =>
            {
                var screenManager = ScreenManager.Instance;
                    screenManager.ShowScreen<UIScreen_GeneralRewards>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, ((screen) =>
                    {
                        var gameStateManagerInstance = Manager<GameStateManager>.Instance;
                        GameStateProxy proxy = gameStateManagerInstance.GetGameStateProxy(ZendaTro.TeamType.User);
                        // The bundle type is looked up in the user's price tuning by the name of
                        // the match-pack reward bundle enum value.
                        _PostMatchRewards.BundleType = proxy.tuning.prices.RewardBundleTypes[ZendaTro.GeneralRewardBundleType.eMatchPackReward.ToString()];
                        _PostMatchRewards.CardPackType = GeneralRewardCardPackType.eMatchPackReward;
                        // A title is set only when bonus player cards exist; otherwise it is the
                        // empty string.
                        _PostMatchRewards.Title = _PostMatchRewards.BonusPlayerCards == null ? string.Empty 
                                                                                             : LocalizationManager.GetTermTranslation("Rewards/REWARDS_LUCKYPACK");
						UIScreen_GeneralRewards.SetupParams screenSetupParams = new UIScreen_GeneralRewards.SetupParams();
						screenSetupParams.NextScreen = next;
						screenSetupParams.Rewards.Add(_PostMatchRewards);
                        screen.Setup(screenSetupParams);
                    }));
            };
    }

    public void OnCardFallComplete()
    {

    }
}
