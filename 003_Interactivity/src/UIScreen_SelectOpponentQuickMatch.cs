/*
 * Screen that lists opponents on a fixed set of child buttons and starts a match when one is
 * picked. Awake collects the buttons and wires each click to BTN_MatchFlow_OnClick with its index,
 * so it must run before OnSetup uses opponentButtons. OnSetup asks for one opponent per button
 * difficulty and stores each by button index in opponentMap. A click runs the StartMatch
 * coroutine, which checks energy and then opens the pre-match screen. While StartingMatch is
 * non-null, further clicks and the back button are ignored; it is cleared when energy is short or
 * when the screen finishes transitioning out.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using dalnevex.soccer;
using ZendaTro;
using dortelor.tech;
using ClientInterfaces;

public class UIScreen_SelectOpponentQuickMatch : UIScreen
{

    const string BUTTON_UNLOCK_ANIM_NAME = "LockPopoff_Right";

    SelectTeamButton[] opponentButtons; // should be fixed number of buttons

    // maps a match button index to a game state
    hhDictionary<int, GameStateData> opponentMap = new hhDictionary<int, GameStateData>();

	IUnlockController unlocker;

    Coroutine StartingMatch;

    private GameType _gameType;

    protected void Awake()
    {
        base.Awake();

        // Button order here sets the indices used as opponentMap keys and as the order of
        // difficulties sent to FindOpponents.
        opponentButtons = GetComponentsInChildren<SelectTeamButton>();
        for (int i = 0; i < opponentButtons.Length; i++)
        {
            // create a copy of the variable for the closure below
            int iv = i;
            opponentButtons[iv].SetOnClick(delegate()
                {
                    BTN_MatchFlow_OnClick(iv);
                });
        }

    }

    public override void BackButtonSelected()
    {
        // Don't go back if in the middle of loading a match.
        if (StartingMatch == null)
        {
            base.BackButtonSelected();
        }
    }

    public override void OnTransitionOutComplete()
    {
        AudioController.Stop("Crowd_Ambiance_FE");
				// Clears the in-progress match so the buttons and back button work again the next
				// time the screen is shown.
				StartingMatch = null;
        base.OnTransitionOutComplete();
    }

	protected override void OnPreTransitionIn()
	{
		// A fresh unlock controller is built before every transition in, so lock states reflect
		// the current game state.
		unlocker = new AchievementUnlockController(GameStateManager.Instance);
		ButtonLockState.Initialize (this, unlocker);
		base.OnPreTransitionIn();
	}

	public override void OnTransitionInComplete()
	{
        ButtonLockState.OnTransitionInComplete (this,BUTTON_UNLOCK_ANIM_NAME);
		base.OnTransitionInComplete();
	}

    private MatchInfoData GetMatchCost()
    {
        return GameStateManager.Instance.tuning.quickmatch.MatchInfo;
    }

    public void BTN_MatchFlow_OnClick(int index)
    {
        if (StartingMatch != null)
        {
            return;
        }
        MatchInfoData matchCost = GetMatchCost();

        // The energy bar's deplete effect plays right away on click, before StartMatch checks
        // whether there is enough energy.
        ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().GetEnergyBar(matchCost.energyType).DoDepleteEffect(matchCost.energyCost);
        StartingMatch = StartCoroutine(StartMatch(index, matchCost));        
    }

    private IEnumerator StartMatch(int index, MatchInfoData matchCost)
    {
        int energyCost = matchCost.energyCost;
        EnergyType energyType = matchCost.energyType;

        GameStateManager gsm = GameStateManager.Instance;

        // With too little energy only the dialog is shown; StartingMatch is cleared a frame later,
        // once BTN_MatchFlow_OnClick has stored it, so the buttons work again after a refill.
        if (!EnergyData.CheckSufficientEnergy(gsm.GetGameStateProxy(TeamType.User), energyType, energyCost))
        {
            ModalDialogManager.Instance.ShowEnergyDialog(energyType);
            yield return null;
            StartingMatch = null;
        }
        else
        {
            // If energy is sufficient, the screen waits 0.6 seconds and then opens the pre-match
            // screen. StartingMatch stays set until this screen's transition out completes.
            yield return new WaitForSeconds(0.6f);

            ScreenManager.Instance.ShowScreen<UIScreen_PreMatchFlow>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, delegate(UIScreen_PreMatchFlow preMatchflowScreen)
            {
                string opponentDifficulty = opponentButtons[index].Difficulty;
                UIScreen_PreMatchFlow.SetupParams param = new UIScreen_PreMatchFlow.SetupParams();
                param.OpponentData = this.opponentMap[index];
                param.GameType = _gameType;
                param.OpponentDifficulty = opponentDifficulty;

                // Only tournament games get extra data: the selected tournament's Id. Every other
                // game type leaves TournData unset.
                switch (_gameType)
                {
                    case GameType.TOURNAMENT:
                        param.TournData = new UIScreen_PreMatchFlow.SetupParams.TournamentData();
                        param.TournData.id = TournamentManager.Instance().SelectedTournament.Id;
                        break;
                }

                preMatchflowScreen.Setup(param);
            });
        }
    }

    protected override void OnSetup(IModel model, bool cachedModel)
    {
        var param = (UIScreen_SelectOpponentQuickMatch.SetupParams) model;
        // Clearing first means no opponent from an earlier setup stays mapped to a button.
        opponentMap.Clear();

        _gameType = param.GameType;

        List<string> diff = new List<string>(opponentButtons.Length);
        System.Array.ForEach(opponentButtons, (b) => diff.Add(b.Difficulty));
        IList<GameStateData> opponents = MatchFlowBehaviour.FindOpponents(diff);

        // Opponents are assigned by position. If FindOpponents returns fewer than there are
        // buttons, the last buttons get no new opponent and no map entry. If it returns more,
        // indexing opponentButtons goes out of range.
        int counter = 0;
        foreach (GameStateData opponent in opponents)
        {
            opponentButtons[counter].SetOpponent(opponent);
            opponentMap[counter] = opponent;

            counter++;
        }
        AudioController.Play("Crowd_Ambiance_FE");
    }

    public class SetupParams : IModel
    {
        public string Id { get; set; }
        public GameType GameType;

        /// <summary>
        /// Defaults to a quick match, so callers set GameType only for other modes such as
        /// tournaments.
        /// </summary>
        public SetupParams()
        {
            this.Id = "SelectOpponentQuickMatchSetupParams";
            this.GameType = GameType.QUICK_MATCH;
        }
    }

}
