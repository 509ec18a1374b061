/*
 * Drives the post-match screen. On a fresh setup it fills in the score, the localized result text,
 * team names and records, the tournament panel, the ladder-reward countdown and the video reward
 * button. It then reactivates every loaded screen and unloads unused assets. The SetupParams model
 * is cached and read again by the button and visibility callbacks, which work out win, loss or
 * draw from the two scores. In tournament games the Next button takes two presses: the first plays
 * the tournament panel animation and the second hands off to MatchResultFlow. Other game types
 * hand off on the first press. Becoming visible plays the result audio, and plays the free-gold
 * video offer only the first time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using dalnevex.soccer;
using ZendaTro;
using static ZendaTro.TransformApi;
using I2.Loc;
using LocalizationManager = I2.Loc.LocalizationManager;
using Analytics = dalnevex.soccer.Analytics;
using TMPro;

public class UIScreen_PostMatchFlow : UIScreen {
	private const string LOC_CATEGORY = "Post Match";

	public class SetupParams : IModel {

		public string Id { get; set; }
		public MatchInputData MatchInputData;
		public int PlayerScore;
		public int OpponentScore;
		public WriteMatchResultsOutParams MatchResultsOutParams;
		public bool ShowVideo;

		public SetupParams() {
			Id = "PostMatchFlowSetupParams";
			MatchInputData = null;
			// -1 means the score has not been set; if both are left at -1, GetMatchResult reports
			// a Draw.
			PlayerScore = -1;
			OpponentScore = -1;
			ShowVideo = true;
		}

		/// <summary>
		/// The result depends only on the scores: 2-1 is a Win, 1-3 a Loss, and 2-2 a Draw.
		/// </summary>
		public MatchResult GetMatchResult() {
			MatchResult matchResult = MatchResult.Draw;
			if (PlayerScore > OpponentScore) {
				matchResult = MatchResult.Win;
			}
			else if (OpponentScore > PlayerScore) {
				matchResult = MatchResult.Loss;
			}

			return matchResult;
		}

		public GameType GetGameType() {
			// Throws a NullReferenceException if MatchInputData is still the null that the
			// constructor sets.
			return MatchInputData.gameType;
		}
	}

	[SerializeField] private UIScreen_PreMatchFlow.TeamData _playerTeamData;
	[SerializeField] private UIScreen_PreMatchFlow.TeamData _opponentTeamData;
	[SerializeField] private TextMeshProUGUI _finalScore;
	[SerializeField] private TextMeshProUGUI _finalScoreTitle;
	[SerializeField] private TextMeshProUGUI _resultMessage;
    [SerializeField] private TextMeshProUGUI _nextButtonText;
    [SerializeField] private GameObject _nextButton;
    [SerializeField] private GameObject _videoButton;
    [SerializeField] private TournamentPostMatchSimple _tournamentSimple;
	public  GameObject UntilNextRewardGO;
	public  TextMeshProUGUI UnitlNextRewardTitle;
	public  TextMeshProUGUI UntilNextRewardText;

	private void Start() {
		_playerTeamData.Clear();
		_opponentTeamData.Clear();
		_finalScore.text = string.Empty;
		_finalScoreTitle.text = string.Empty;
		_resultMessage.text = string.Empty;
	}

	public override void OnTransitionInComplete() {
		base.OnTransitionInComplete();

		ToggleParticleSystem.Play("AmbientDust");
	}

	protected override void OnSetup(IModel model, bool cachedModel ) {
		// Only a fresh model rebuilds the screen; with a cached model the existing texts and
		// objects stay as they are.
		if (cachedModel == false) {
			Debug.Assert(MatchFlowBehaviour.Initialized);

			SetupParams postMatchFlowModel = model as SetupParams;
			// The key is assigned first, then replaced by its translation from the "Post Match"
			// category; the result message below works the same way.
			_finalScoreTitle.text = "Full_Time";
			_finalScoreTitle.text = LocalizationHelper.Localize(_finalScoreTitle.text, LOC_CATEGORY);
			_finalScore.text = postMatchFlowModel.PlayerScore.ToString() + " - " + postMatchFlowModel.OpponentScore.ToString();

			switch(postMatchFlowModel.GetMatchResult())
			{
				case MatchResult.Draw: 
				_resultMessage.text = "Result_Draw";
				break;
				case MatchResult.Loss:
					_resultMessage.text = "Result_Defeat";
				break;
				case MatchResult.Win:
					_resultMessage.text = "Result_Victory";
				break;
			}

			_resultMessage.text = LocalizationHelper.Localize(_resultMessage.text, LOC_CATEGORY);
            // true marks the first pass. For tournaments it gives FE_Next until the panel's intro
            // finishes and calls OnTournamentIntroAnimationComplete, which was passed as the
            // callback on the next line and recomputes the text with false.
            _nextButtonText.text = GetNextButtonText(true);
            _tournamentSimple.Setup(postMatchFlowModel.MatchResultsOutParams.TournamentPoints, OnTournamentIntroAnimationComplete);

            TeamData playerData = GameStateManager.Instance.GetMyTeamData();
            int numGamesPlayed = GameStateManager.Instance.GetMyTeamData().record.GamesPlayed;
            LadderRewardData ladderRewardsData = GameStateManager.Instance.tuning.ladderrewards;
            int numGamesUntilNextReward = ladderRewardsData.GetNumOfGamesUntilNextReward(numGamesPlayed);
            UnitlNextRewardTitle.text = LocalizationManager.GetTermTranslation("Post Match/Reward_Ladder");
            // The countdown appears only when the games remaining is greater than zero and no more
            // than the tuning threshold, and no tutorial sequence is running. For example, with a
            // threshold of 3, 2 games left shows "2", while 0 or 5 hides it.
            if ( numGamesUntilNextReward <= ladderRewardsData.UntilNextRewardDisplayThreshold && numGamesUntilNextReward != 0
                 && !TutorialManagerBehaviour.IsTutorialSequenceFlowActive()) {
                if (UntilNextRewardGO != null && !UntilNextRewardGO.activeSelf) {
                    UntilNextRewardGO.SetActive(true);
                }
                if (UntilNextRewardText != null) {
                    UntilNextRewardText.text = numGamesUntilNextReward.ToString();
                }
            } else {
                if (UntilNextRewardGO != null && UntilNextRewardGO.activeSelf) {
                    UntilNextRewardGO.SetActive(false);
                }
            }

			_playerTeamData.Set( GameStateManager.Instance.GetMyTeamData() );
			// The opponent record from the match results is used when it is present; otherwise the
			// team data is set without it.
			if (postMatchFlowModel.MatchResultsOutParams.OpponentRecord != null)
			{
				_opponentTeamData.Set( postMatchFlowModel.MatchInputData.teams[TeamType.Opponent], postMatchFlowModel.MatchResultsOutParams.OpponentRecord );
			}
			else
			{
				_opponentTeamData.Set( postMatchFlowModel.MatchInputData.teams[TeamType.Opponent] );
			}
			// Until the PostMatch_B tutorial is complete, fixed team names replace the real ones.
			if( !TutorialManagerBehaviour.IsTutorialComplete( "PostMatch_B" ) ) {
				_playerTeamData.Name.text = "FIRST TEAM";
				_opponentTeamData.Name.text = "RESERVES";
			}
			// Cup games overwrite both records: the user's comes from the current cup match
			// parameters, and the opponent's is looked up by the opponent team id in the match cup
			// data.
			if(postMatchFlowModel.GetGameType() == GameType.CUP_MODE) {
				MatchFlowBehaviour mfb = MatchFlowBehaviour.Instance;
				CupViewModel cvm = CupViewModel.Instance();
				string cupKey = cvm.GetCurrentCupKey();
				CupMatchInitParams cmip = cvm.GetCurrentCupMatchInitParams(cvm.GetCurrentCupKey(), false);
				_playerTeamData.Record.text = cmip.UserRecord.ToString();
				_opponentTeamData.Record.text = cvm.GetOpponent(cupKey, mfb.GetMatchCupData().OpponentTeamId).record.ToString();
			}

			gameObject.SetActive(true);
			// The button is hidden first and shown with its fade-in only when both video reward
			// checks pass.
			_videoButton.SetActive(false);
			if (GameStateManager.Instance.isVideoRewardsOptimistic()
			    && GameStateManager.Instance.isPostGameVideoRewardEnabled() ) {
				_videoButton.SetActive(true);
				_videoButton.animation.Play("VideoReward_Black_FadeIn");
			}
			// Reset the interactivity audio scene
			GameObject audioManager = GameObject.Find("Audio_Interactivity");
			// The front-end audio scene is loaded additively only when the interactivity audio
			// object was found and destroyed.
			if (audioManager) {
				GameObject.DestroyImmediate(audioManager);
				Application.LoadLevelAdditive("Audio_FE");
			}
			// Activate all loaded screens and unload unused assets.
			LoadObjects();
		}
	}


    /// <summary>
    /// For a tournament on the first pass this returns FE_Next. Otherwise it returns
    /// PostGame_Rewards when rewards are present, and FE_Next when they are null. It reads the
    /// cached model, so it only works after setup.
    /// </summary>
    private string GetNextButtonText(bool firstPass) {
        string localizedButtonText = null;
        // If Exhib, there is no Tournament Results Simple.
        SetupParams setupModel = GetCachedModel<SetupParams>();
        if (setupModel.GetGameType() == GameType.TOURNAMENT && firstPass) {
            localizedButtonText = LocalizationManager.GetTermTranslation("Buttons/FE_Next");
        }
        else {
            if (setupModel.MatchResultsOutParams.PostMatchRewards != null) {
                localizedButtonText = LocalizationManager.GetTermTranslation("Buttons/PostGame_Rewards");
            }
            else {
                localizedButtonText = LocalizationManager.GetTermTranslation("Buttons/FE_Next");
            }            
        }
        return localizedButtonText;
    }

    public void OnTournamentIntroAnimationComplete() {
        _nextButtonText.text = GetNextButtonText(false);
    }

  	public void LoadObjects()
 	{
		var scenes = ScreenManager.Instance.GetScenes();
		foreach(KeyValuePair<Scenes, ScreenManager.ScreenInfo> pair in scenes)
		{
			if(!pair.Value.Screen.gameObject.activeSelf)
			{
				pair.Value.Screen.gameObject.SetActive(true);
			}
		}
		Resources.UnloadUnusedAssets();
 	}

	/// <summary>
	/// Logs one line per reward, or a single "no rewards" line when the list is empty.
	/// </summary>
	private void LogLadderRewards( List<GeneralReward> rewards){
		int gameCount = GameStateManager.Instance.GetMyTeamData().record.GamesPlayed;
		if(rewards.Count == 0){
			Debug.Log(string.Format("Game #{0}: No rewards granted.",gameCount));
		}else{
			foreach(GeneralReward reward in rewards){
				Debug.Log(string.Format("Game #{0}: Rewards:\n{1}",gameCount,reward.ToString()));
			}
		}
	}
    public void OnFinalNextButtonClick(MatchResult matchResult, GameType gameType, WriteMatchResultsOutParams matchResultsOutParams) { 
        // The last argument is true only when no tutorial sequence is active.
        MatchResultFlow.DisplayMatchResults(matchResult, gameType, matchResultsOutParams, !TutorialManagerBehaviour.IsTutorialSequenceFlowActive());
    }

    private void OnTournamentNextButtonClick() {
        SetupParams setupModel = GetCachedModel<SetupParams>();
        Debug.Assert(setupModel.GetGameType() == GameType.TOURNAMENT);
        // The check repeats the assert so that a non-tournament game does nothing here even where
        // assertions are not enforced.
        if (setupModel.GetGameType() == GameType.TOURNAMENT) {
            _tournamentSimple.AnimateIn(setupModel.GetMatchResult());
            // Next button will animate in from _tournamentSimple.
         }
    }

    public void OnNextButtonClick() {
        _videoButton.SetActive(false);
        WriteMatchResultsOutParams matchResultsOutParams = GetCachedModel<SetupParams>().MatchResultsOutParams;
        SetupParams setupModel = GetCachedModel<SetupParams>();
        GameType gameType = setupModel.GetGameType();
        MatchResult matchResult = setupModel.GetMatchResult();
        SetupParams postMatchFlowModel = GetCachedModel<SetupParams>();
        GameType GameMatchType = postMatchFlowModel.GetGameType();
        switch(GameMatchType) {
            case GameType.TOURNAMENT: {
                // Second press: the panel has already animated in, so it animates out and the flow
                // moves on. First press: the panel is animated in instead.
                if (_tournamentSimple.GetHasPlayedIntroAnim()) {
                    _tournamentSimple.AnimateOut();
                    OnFinalNextButtonClick(matchResult, gameType, matchResultsOutParams);
                } else {
                    OnTournamentNextButtonClick();
                }
            } break;
            default: {
                OnFinalNextButtonClick(matchResult, gameType, matchResultsOutParams);
            } break;        
        }
    }

    public override void OnSceneBecameInvisible() {
        _tournamentSimple.Cleanup();
    }

    /// <summary>
    /// Next stays disabled while the free-gold animation plays; the loop checks it once per frame.
    /// </summary>
    IEnumerator PlayFreeGoldAnimation() {
        Button next = _nextButton.GetComponent<Button>();
        next.interactable = false;
        _videoButton.animation.Play("VideoReward_FreeGold");
        while(_videoButton.animation.IsPlaying("VideoReward_FreeGold")) {
            yield return null;
        }
        next.interactable = true;
    }

    public override void OnSceneBecameVisible() {
        SetupParams setup = GetCachedModel<SetupParams>();
        // If there is a screen in front of the post-match screen, this can be called often.
        // We only want the delay for the animation if we haven't shown the video yet.
        if( setup.ShowVideo && GameStateManager.Instance.isVideoRewardsOptimistic() 
            && GameStateManager.Instance.isPostGameVideoRewardEnabled() ) {
            // The flag is cleared on the cached model itself, so later visibility callbacks for
            // the same match skip the offer, its animation and the analytics event.
            setup.ShowVideo = false;
            _videoButton.SetActive(true);
            StartCoroutine(PlayFreeGoldAnimation());
            Analytics.SendEventWithDefaults("ui.videooffer.show");
        }

        // We need to initiate any sound sequences first
        AudioController.StopMusic();

        // Each result schedules its stinger and its game-over cue at the same DSP time, so both
        // start together.
        switch (setup.GetMatchResult())
        {
            case (MatchResult.Win):
                AudioController.PlayScheduled("WinStinger", AudioSettings.dspTime, Vector3.zero);
		        AudioController.PlayScheduled("GameOverWin", AudioSettings.dspTime, Vector3.zero);
                break;
            case (MatchResult.Loss):
                AudioController.PlayScheduled("LoseStinger", AudioSettings.dspTime, Vector3.zero);
		        AudioController.PlayScheduled("GameOverLose", AudioSettings.dspTime, Vector3.zero);
                break;
            case (MatchResult.Draw):
                AudioController.PlayScheduled("DrawStinger", AudioSettings.dspTime, Vector3.zero);
		        AudioController.PlayScheduled("GameOverTie", AudioSettings.dspTime, Vector3.zero);
                break;
        }

        // Both crowd ambience loops are stopped only if they are currently playing.
        if( AudioController.IsPlaying( "Crowd_Ambiance_Sim" ) ) {
            AudioController.Stop( "Crowd_Ambiance_Sim" );
        }
        if( AudioController.IsPlaying( "Crowd_Ambiance_Interactive" ) ) {
            AudioController.Stop( "Crowd_Ambiance_Interactive" );
        }
    }

    public override void OnTransitionOutComplete() {
        // Leaving the screen hides the video button and returns to the Navigate music.
        _videoButton.SetActive(false);
        AudioController.PlayMusic("Navigate");
        _videoButton.SetActive(false);
    }


	/// <summary>
	/// The analytics event is sent before the rewarded video manager is asked to show the "Premium"
	/// video.
	/// </summary>
	public void ShowVideoButton() {
		Analytics.SendEventWithDefaults("ui.videooffer.play");
		RewardedVideoManager.Instance.ShowVideo("Premium");
	}

}
