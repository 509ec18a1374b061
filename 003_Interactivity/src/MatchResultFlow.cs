/*
 * Chains the screens shown after a match. DisplayMatchResults pushes steps onto a
 * ScreenFlowControl for the game type and starts them with ShowAllScreens. Each step is a Screen
 * built around a callback that receives next. Steps that open a UI screen pass next on as that
 * screen's NextScreen. Steps that only do work call next themselves. The steps are pushed in this
 * order: a currency sync, then an optional daily reward, then a rating check on wins, then match
 * rewards, then ladder rewards, each depending on its own condition.
 */
using UnityEngine;
using dalnevex.soccer;

using DTLocalization = I2.Loc.LocalizationManager;

using GameType = ZendaTro.GameType;
using DailyRewardClaimResult = ZendaTro.DailyRewardClaimResult;
using GeneralReward = ZendaTro.GeneralReward;
using MatchResult = ZendaTro.MatchResult;
using RatingPromptState = ZendaTro.RatingPromptState;
using WriteMatchResultsOutParams = ZendaTro.TransformApi.WriteMatchResultsOutParams;

public class MatchResultFlow
{
	/// <summary>
	/// Passing checkDailyReward as false leaves the daily reward step out entirely.
	/// </summary>
	public static void DisplayMatchResults(MatchResult matchResult, GameType gameType, WriteMatchResultsOutParams matchResultsOutParams, bool checkDailyReward = true)
	{
		Debug.Assert(ScreenManager.Initialized, "Screen Manager not initialized!");

		ClientInterfaces.IDailyReward dailyReward = InterfaceInjector.GetInterface<ClientInterfaces.IDailyReward>();

		ScreenFlowControl flow = new ScreenFlowControl(gameType);

		// Pushed before any condition is checked, so every flow starts with it.
		flow.PushEntry(SyncCurrencyBalance());
		// The step is added only when the caller allows it, tuning does not disable daily rewards,
		// and a claim is OK at build time.
		if (checkDailyReward && !Manager<GameStateManager>.Instance.tuning.dailyreward.Disabled && dailyReward.CanClaimDailyReward() == DailyRewardClaimResult.OK)
		{
			flow.PushEntry(ShowDailyReward(matchResult, gameType, matchResultsOutParams));
		}

		// The rating check and the match reward screen both need PostMatchRewards. The rating
		// check is added only for a win.
		if (matchResultsOutParams.PostMatchRewards != null)
		{
			if (matchResult == ZendaTro.MatchResult.Win)
			{
			    flow.PushEntry(TryShowRatingPrompt());
			}
			flow.PushEntry(ShowMatchRewards(matchResult, gameType, matchResultsOutParams));
		}

		// A null or empty ladder list adds no step.
		if (matchResultsOutParams.LadderRewards != null && matchResultsOutParams.LadderRewards.Count > 0)
		{
			flow.PushEntry(ShowLadderRewards(matchResult, gameType, matchResultsOutParams));
		}

		// None of the steps run until this call.
		flow.ShowAllScreens();
	}

	private static ScreenFlowControl.Screen ShowDailyReward(MatchResult matchResult, GameType gameType, WriteMatchResultsOutParams matchResultsOutParams)
	{
		return new ScreenFlowControl.Screen((next) => {
			ClientInterfaces.IDailyReward dailyRewardView = InterfaceInjector.GetInterface<ClientInterfaces.IDailyReward>();
			// The claim is checked again when the step runs. If it is no longer OK, the step just
			// calls next.
			if (dailyRewardView.CanClaimDailyReward() == DailyRewardClaimResult.OK)
			{
				ScreenManager.Instance.ShowScreen("Default_In", "Default_Out",
					delegate(UIScreen_DailyReward screen) {
						var setupParams = new UIScreen_DailyReward.SetupParams(dailyRewardView);
						// The daily reward screen gets next, so the chain continues once that
						// screen finishes.
						setupParams.NextScreen = next;
						screen.Setup(setupParams);
					}, true, false, PreviousScreenBehaviour.NoAdd);
			}
			else
			{
				next();
			}
		});
	}

	static ScreenFlowControl.Screen SyncCurrencyBalance()
	{
		return new ScreenFlowControl.Screen((next) => {
			EventManager.Raise(new dalnevex.soccer.SyncCurrencyEvent());
			// Nothing is shown, so the step hands over at once after raising the event.
			next();
		});
	}

	static ScreenFlowControl.Screen ShowLadderRewards(MatchResult matchResult, GameType gameType, WriteMatchResultsOutParams matchResultsOutParams)
	{
		return new ScreenFlowControl.Screen((next) => {
			ScreenManager.Instance.ShowScreen("Default_In", "Default_Out", delegate (UIScreen_GeneralRewards screen) {
				UIScreen_GeneralRewards.SetupParams setupParams = new UIScreen_GeneralRewards.SetupParams();
				setupParams.NextScreen = next;
				//title
				foreach (var rData in matchResultsOutParams.LadderRewards)
					rData.Title = DTLocalization.GetTermTranslation(rData.Title);
				setupParams.Rewards.AddRange(matchResultsOutParams.LadderRewards);
				screen.Setup(setupParams);
			}, true, false, PreviousScreenBehaviour.NoAdd);
		});
	}

	static ScreenFlowControl.Screen ShowMatchRewards(MatchResult matchResult, GameType gameType, WriteMatchResultsOutParams matchResultsOutParams)
	{
		return new ScreenFlowControl.Screen((next) => {
            ScreenManager.Instance.ShowScreen("Default_In", "Default_Out", delegate (UIScreen_GeneralRewards screen) {
				// The translated header is written onto the PostMatchRewards object itself.
				matchResultsOutParams.PostMatchRewards.Title = DTLocalization.GetTermTranslation("Rewards/REWARDS_HEADER_MATCH");
				UIScreen_GeneralRewards.SetupParams setupParams = new UIScreen_GeneralRewards.SetupParams();
				setupParams.NextScreen = next;
				setupParams.Rewards.Add(matchResultsOutParams.PostMatchRewards);
				screen.Setup(setupParams);
			}, true, false, PreviousScreenBehaviour.NoAdd);
		});
	}
	//	Checks the rating prompt state against the tuning thresholds to see if we should show rating.
	static ScreenFlowControl.Screen TryShowRatingPrompt()
	{
		return new ScreenFlowControl.Screen((next) =>
		{
			ZendaTro.GameStateProxy gameState = Manager<GameStateManager>.Instance.GetGameStateProxy(ZendaTro.TeamType.User);
			var showPrompt = false;
			switch(gameState.ratingPromptState.response)
			{
			// When the prompt was never answered, it shows once enough whole hours have passed
			// since install.
			case RatingPromptState.Response.Unanswered:
				// InstallDate is read as ticks through the DateTime(long) constructor.
				var installTime = new System.DateTime(gameState.user.InstallDate);
				var now = ZendaTro.ServerTime.UtcNow;
				// The cast truncates, so 47.9 hours counts as 47 and misses a threshold of 48.
				var hoursSinceInstall = (int)now.Subtract(installTime).TotalHours;
				showPrompt = hoursSinceInstall >= gameState.tuning.ratingprompt.hoursUntilPrompt;
				break;
			// After a yes, it shows again once enough games have been played since the answer.
			case RatingPromptState.Response.Yes:
				var gamesPlayed = gameState.userTeam.record.GamesPlayed;
				var answeredGame = gameState.ratingPromptState.updateGamesPlayed;
				var gameDifference = gamesPlayed - answeredGame;
				// For example, 30 games played, answered at game 20, and gamesUntilPrompt 10 gives
				// 10 ≥ 10, so the prompt shows.
				showPrompt = gameDifference >= gameState.tuning.ratingprompt.gamesUntilPrompt;
				break;
			case RatingPromptState.Response.No:
				// After a no, the hours since the stored response ticks are compared with
				// hoursUntilReprompt.
				var responseTime = new System.DateTime(gameState.ratingPromptState.responseTime);
				var serverTime = ZendaTro.ServerTime.UtcNow;
				var diffHours = (int)serverTime.Subtract(responseTime).TotalHours;
				showPrompt = diffHours >= gameState.tuning.ratingprompt.hoursUntilReprompt;
				break;
			// Disabled and any other value leave showPrompt false.
			case RatingPromptState.Response.Disabled:
			default:
				break;
			}

			if (showPrompt)
			{
				ModalDialogManager.Instance.ShowRatingsDialog();
			}

			// next is called right after the dialog is asked for, without waiting for the player's
			// answer.
			next();
		});
	}
}
