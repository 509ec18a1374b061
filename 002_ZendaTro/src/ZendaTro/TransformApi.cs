#define USE_ZENDATRO_ANALYTICS
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;


namespace ZendaTro
{
  public static partial class TransformApi
  {
    /// <summary>
    /// Signature of a per-key comparator: it receives the client's and the server's JSON objects
    /// and returns a bool, and it can record mismatches into the shared CompareResult it is handed.
    /// </summary>
    public delegate bool TransformComparatorFn(ApiParams apiParams, 
                                              JObject clientOjb, 
                                              JObject serverObj,
                                              CompareResult results);

    /// <summary>
    /// Comparators keyed by JSON property name. Keys use the default case-sensitive string
    /// comparer, so "startTicks" and "StartTimeTicks" are separate entries that happen to share
    /// SportsTimeTicksComparator, while "StartTime" uses DateTimeComparator instead. "energy" and
    /// "GameEnergy" both map to a game-energy comparator. The field is public and mutable, so any
    /// code can add or replace entries at runtime.
    /// </summary>
    public static Dictionary<string, TransformComparatorFn> TransformComparators = 
      new Dictionary<string, TransformComparatorFn>
    {
	    { "energy", EnergyData.EnergyTransformComparatorGenerator(EnergyType.GameEnergy) },
	    { "GameEnergy", EnergyData.EnergyTransformComparatorGenerator(EnergyType.GameEnergy) },
	    { "EventEnergy", EnergyData.EnergyTransformComparatorGenerator(EnergyType.EventEnergy) },
	    { "startTicks", SportsTimeTicksComparator.Compare },
	    { "StartTime",  DateTimeComparator.Compare },
	    { "StartTimeTicks", SportsTimeTicksComparator.Compare },
	    { "lastTimeClaimed", SportsTimeTicksComparator.Compare },
	    { "timeOfferStarted", SportsTimeTicksComparator.Compare },
      };

	/***********************************************************************/
	/**                        Achievement Support                        **/
	/***********************************************************************/

	public struct ClaimPendingRewardInput : IParams
	{
		/// <summary>
		/// Reward ids are handed to AchievementState.ClaimPendingReward unchanged; any checks on
		/// them happen there, not in this struct or its caller.
		/// </summary>
		public List<string> rewardIds;
	}
	
	/// <summary>
	/// Thin forwarder: the whole claim, including any validation of the ids, is done by the
	/// AchievementState document fetched from the game state.
	/// </summary>
	public static void ClaimPendingReward(ApiParams apiParams
		                                  , GameStateData gs
		                                  , ClaimPendingRewardInput inParams)
	{
		var state = gs.GetDocument<AchievementState>(apiParams);
		state.ClaimPendingReward(apiParams, gs, inParams.rewardIds);
	}
	
	/// <summary>
	/// Checks the stat tracker against the achievements tuning and returns the ids of newly earned
	/// achievements. Several transforms in this class call it right after changing stats (client
	/// stat increments, cup rewards, daily-trophy rewards, match results), and none of them uses
	/// the returned list.
	/// </summary>
	public static IEnumerable<string> UpdateAchievementState(ApiParams apiParams
		                                                 , GameStateData gs)
	{
		var tracker = gs.GetDocument<AchievementStatTracker>();
		var state = gs.GetDocument<AchievementState>();
		
		// The tracker's counters are checked against apiParams.tuning.achievements; the list that
		// comes back is also this method's return value.
		var newAchievements = state.UpdateAchievements(tracker, apiParams.tuning.achievements);		
		if(newAchievements.Count > 0)
		{
			gs.GetDocument<AchievementState>(apiParams);
		}
		
		return newAchievements;
	}
	
	/// <summary>
	/// Converts the client-side stat to an AchievementStat, adds the client-supplied amount to the
	/// tracker, then recomputes achievement state so that any achievement the increment completes
	/// is picked up in the same call.
	/// </summary>
	public static void IncrementClientAchievementStat(ApiParams apiParams
		                                          , GameStateData gs
		                                          , UpdateClientAchievementStateInput inParams)
	{
		// ToAchievementStat maps the client enum onto the server's AchievementStat before the
		// increment, so the tracker only ever sees server stat values.
		var stat = inParams.stat.ToAchievementStat();
		var tracker = gs.GetDocument<AchievementStatTracker>(apiParams);
		tracker.IncrementStat(inParams.amount, stat);
		
		// Update any AchievementStates
		UpdateAchievementState(apiParams, gs);
	}
	

	/// <summary>
	/// Input for IncrementClientAchievementStat: which client stat to raise and by how much. The
	/// amount is used as sent, with no bound applied in this file.
	/// </summary>
	public struct UpdateClientAchievementStateInput : IParams
	{
		public ClientAchievementStat stat;
		public int amount;
	}
	
	/***********************************************************************/
	/**                      End Of Achievement Support                   **/
	/***********************************************************************/
	

	/***********************************************************************/
	/**                         Card Catalog Support                      **/
	/***********************************************************************/
	public struct ClaimCardCatalogRewardParams : IParams
	{
		/// <summary>
		/// Country and cardSet together identify one catalog set; the same pair is used to check,
		/// key and record the claim.
		/// </summary>
		public Country country;
		public int cardSet;
	}
	
	/// <summary>
	/// Grants the completion reward for one country's card set. It rejects a repeat claim, then
	/// checks that each player of the set is either in the collection or is one of the reward's own
	/// template cards. When complete it grants the first reward card if the reward has card ids, or
	/// else the reward currency, and records the claim. An incomplete set throws without any change
	/// to the collection or balance.
	/// </summary>
	public static void ClaimCardCatalogReward(ApiParams apiParams, GameStateData state, ClaimCardCatalogRewardParams p)
	{
		var rewardState = state.GetDocument<CardCatalogRewardState>(apiParams);
		// Duplicate guard: once the pair has been recorded by the Add call at the end of this
		// method, every later claim for the same country and cardSet throws here.
		if(CardCatalogRewardState.HasReward(rewardState, p.country, p.cardSet))
		{
			throw new InvalidTransformationException("ClaimCardCatalogReward: Player already has reward!");
		}
		
		var playerDb = apiParams.tuning.playerdb;
		var playerCollection = state.cardCollectionState.GetItems();
		// All players in the database for this country and card set; these are the templates that
		// must be owned for the set to count as complete.
		var players = playerDb.GetAllPlayersForCountry(p.country, p.cardSet);
		var reward = apiParams.tuning.cardcatalog.GetCompletionReward(p.country);
		
		// Starts as complete and flips at the first missing template, so an empty players list
		// counts as complete. Example: templates A, B, C with reward card C; owning A and B
		// passes, because C is skipped as a reward card.
		bool complete = true;
		foreach(var player in players)
		{
			if (playerCollection.Contains(player.templateId))
				continue;
			// A template that is itself part of the reward does not need to be owned, otherwise
			// the set could not be completed until its own reward was granted.
			if (reward.TemplateCardIDs != null && reward.TemplateCardIDs.Contains(player.templateId))
				continue;
			
			complete = false;
			break;
		}
		
		if(complete)
		{
			// Card rewards take precedence: when TemplateCardIDs is set, the currency branch is
			// not used even if the reward also lists currency.
			if(reward.TemplateCardIDs != null)
			{
				// Only the first template id in the reward is created for the inventory; any
				// further ids take part in the completion check above but are not granted here.
				var cardID = reward.TemplateCardIDs[0];
				var playerCard = PlayerInfo.CreatePlayerFromDBForInventory(apiParams, state, cardID);
			}
			else if(reward.Currency != null)
			{
				var userData = state.GetDocument<UserData>(apiParams);
				var currency = userData.currency;
				// The tuning currency entries are copied one by one into a CurrencyDict, the type
				// that AddToBalance takes.
				var cDict = new CurrencyDict();
				foreach(var keyVal in reward.Currency)
				{
					cDict.Add(keyVal.Key, keyVal.Value);
				}
				
				// The analytics event is built by the lambda passed to AnalyticsEventSource rather
				// than up front; its "contents" value is the same key that
				// CardCatalogRewardState.MakeKey builds for this country and cardSet.
				currency.AddToBalance(state._id, cDict, true, 
						  CurrencyData.AnalyticsEventSource("CardCatalogReward", 
											() => 
											{
												var contents = CardCatalogRewardState.MakeKey(p.country, p.cardSet);
												var c = new Analytics_EventInfo();
												c.eventType = Analytics.AnalyticEventType.CustomEvent;
												c.stringDataParams.Add("contents", contents);
												return c;
											}));
			}
			
			// Recording the pair is what makes HasReward true on the next call. It runs whenever
			// the set is complete, even if the reward has neither card ids nor currency.
			state.GetDocument<CardCatalogRewardState>(apiParams).Add(p.country, p.cardSet);
		}
		else
		{
			throw new InvalidTransformationException("ClaimCardCatalogReward: Attempt to claim reward when collection not complete.");
		}
	}
	/***********************************************************************/
	/**                         Card Catalog Support                      **/
	/***********************************************************************/

	/***********************************************************************/
	/**                         Cup Mode Support                           **/
	/***********************************************************************/
	public struct CreateCupModeResult : IParams
	{
		public bool success;
	}
	public struct CreateCupModeParams : IParams
	{
		public string CupKey;
		public int MatchSimRandomSeed;
	}
	
	/// <summary>
	/// Starts or restarts a cup. An existing CupModeState is reset and reused; otherwise a new one
	/// is built. The cup must have an even TableTeamCount, or the call throws. On success it stores
	/// the cup, the snapshot and two serialized random states, then assigns opponents. Only a newly
	/// created state is registered with SetDocument, since an existing one is already reachable
	/// from gs.cupModeState.
	/// </summary>
	public static CreateCupModeResult CreateCupMode(ApiParams apiParams, GameStateData gs, CreateCupModeParams p)
	{
		var state = gs.cupModeState;
		// Remembered so that SetDocument at the end runs only for a state that did not exist in gs
		// before this call.
		var newState = (state == null);
		if(newState)
		{
			state = new CupModeState(apiParams);
		}
		else
		{
			// The reset happens before the team-count check, so an odd-count cup still resets the
			// previous cup's active state before the throw below.
			state.ResetActiveState();
		}

		CupModeTuningData.CupData cup = apiParams.tuning.cupmode.Cups[p.CupKey];

		var result = new CreateCupModeResult();
		// Example: a cup with 8 table teams gives 8 % 2 == 0 and continues; 7 gives false and goes
		// to the throw.
		result.success = cup.TableTeamCount % 2 == 0;

		if(result.success)
		{
			// The cup and the setup snapshot are stored on the state through DeepCopy.Copy instead
			// of being assigned straight from apiParams.tuning.
			state.CupKey = String.Copy(p.CupKey);
			state.Cup = DeepCopy.Copy(cup);
			state.Snapshot = DeepCopy.Copy(apiParams.tuning.cupmode.Setup.Snapshot);
			
			// Persist both simulation random classes between client/server calls: 
			var cupRngRandom = new dortelor.tech.hhRandom(BitConverter.ToInt32(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(state.CupKey)), 0));
			// The cup random source is seeded from the first four bytes of the MD5 hash of the
			// UTF-8 CupKey, read as an Int32, so the same cup key always produces the same seed
			// and the same starting state; that state is stored as a JObject on the document.
			state.RandomState = Newtonsoft.Json.Linq.JObject.FromObject(cupRngRandom.GetState());
			 
			// The match-simulation random source is seeded from the client-supplied
			// MatchSimRandomSeed, and its state is stored next to the cup one.
			var simRng = new dortelor.tech.hhRandom(p.MatchSimRandomSeed);
			state.MatchSimRandomState = Newtonsoft.Json.Linq.JObject.FromObject(simRng.GetState());
			// Opponents are assigned only after both random states are stored on the document, and
			// only on the success path.
			state.SetCupTeamOpponents(apiParams.tuning, gs);
		}
		else
		{
			// On this path CupKey has not been set from p.CupKey, so the message shows whatever
			// key the state held before (the previous cup's key for a reused state).
			throw new InvalidTransformationException(
				"Cup team counts must be even! (" + state.CupKey + " -> " + cup.TableTeamCount + ")"
			);
		}
		// NOTE: Possible Issue(worth logging): If there were already
		// Cup Mode State saved within the game for a different cup from earlier and
		// the client crashed this could falsely return as successful overwriting previous progress
		if(newState)
		{
			// A reused state is already the object referenced by gs.cupModeState, so only a newly
			// built one needs SetDocument.
			gs.SetDocument<CupModeState>(apiParams, state);
		}
		return result;
	}
	
	/// <summary>
	/// Result of TryClaimCupModeRewards: finalRank is the user's place, rewards holds what was
	/// applied, and firstWin is true only on the first win of this cup key.
	/// </summary>
	public class ClaimCupModeRewardResult : IParams
	{
		public int finalRank;
		public IList<GeneralReward> rewards;
		public bool firstWin;
	}
	
	/// <summary>
	/// Settles a finished cup. It reads the user's rank; a first-place finish on a cup key not yet
	/// in WonCups applies the cup's rewards and records the key. Win, loss, completion and
	/// games-played stats are then bumped under the CupMode category, and achievements are
	/// recomputed. An incomplete cup or missing state throws with the reason in the message.
	/// </summary>
	public static ClaimCupModeRewardResult TryClaimCupModeRewards(ApiParams apiParams, GameStateData gs)
	{
		var state = gs.GetDocument<CupModeState>(apiParams);

		var result = new ClaimCupModeRewardResult();
		result.rewards = new List<GeneralReward>();
		result.firstWin = false;
		if(state != null && state.GetIsCupComplete(state.CupKey))
		{
			var rank = state.GetUserRankInCurrentCup(apiParams.tuning, new GameStateProxy(gs));
			result.finalRank = rank;
			// Only first place counts as a win; every other rank is recorded as a loss below.
			bool userWon = (rank == 1);
			// WonCups keeps rewards to one payout per cup key. Example: winning the same cup twice
			// returns firstWin false and an empty reward list the second time, yet the stats below
			// are still incremented.
			if(userWon && !state.WonCups.Contains(state.CupKey))
			{
				foreach(var reward in state.Cup.Rewards)
				{
					result.rewards.Add(reward);
					// Each reward is applied to the game state and also echoed into the result, so
					// the caller can show exactly what was granted.
					GeneralReward.Apply(apiParams, gs, reward);
				}

				state.WonCups.Add(state.CupKey);
				result.firstWin = true;
			}

			// Stats are keyed by the category pair "CupMode" and the cup key, so each cup keeps
			// its own counters.
			var category = new string[]{"CupMode", state.CupKey};
			var tracker = gs.GetDocument<AchievementStatTracker>(apiParams);
			if(tracker != null)
			{
				// Both W and L are incremented every time, one of them by zero. Example: a win
				// adds 1 to W and 0 to L; a loss does the opposite. Complete and GP always go up
				// by 1.
				tracker.IncrementStat((userWon ? 1 : 0), AchievementStat.W, category);
				tracker.IncrementStat((!userWon ? 1 : 0), AchievementStat.L, category);
				tracker.IncrementStat(1, AchievementStat.Complete, category);
				tracker.IncrementStat(1, AchievementStat.GP, category);
			}

			// Achievements are recomputed after the stat changes above so any newly reached
			// thresholds count.
			UpdateAchievementState(apiParams, gs);
		}
		else
		{
			// Builds the exception text; cupKey stays empty except in the incomplete-cup case,
			// where it is filled in for the message.
			var reason = string.Empty;
			var cupKey = string.Empty;
			if(state == null)
			{
				reason += "No Cup Mode Game State Data!";
			}
			else if(!state.GetIsCupComplete(state.CupKey))
			{
				reason += "Cup Isn't Complete!";
				cupKey += state.CupKey;
			}
			else
			{
				reason += "Unsupported condition!";
			}

			throw new InvalidTransformationException(string.Format(
			"Cannot Claim Cup Mode Rewards for Cup '{0}' because: '{1}'", cupKey, reason));
		}

		return result;
	}
	
	/// <summary>
	/// Result of RestartCupMode; its Result field stays None when there is no state or no active
	/// cup.
	/// </summary>
	public class RestartCupModeResult : IParams
	{
		public RestartCupModeResultType Result;
	}
	
	/// <summary>
	/// None is the default, returned when the restart was not attempted at all.
	/// </summary>
	public enum RestartCupModeResultType
	{
		// default value (unhandled) is none
		None,
		
		// during failure
		InsufficientFunds,
		
		// on success
		Success,
	}
	
	public struct RestartCupModeParams : IParams
	{
		public string CupKey;
	}
	
	/// <summary>
	/// Restarts the running cup for a fee. With no CupModeState, or no active cup, it returns None
	/// and changes nothing. Otherwise the snapshot's RestartCost goes through ValidateCosts, which
	/// deducts energy and currency as it checks them; on success the active state is reset, and a
	/// failed check is reported as InsufficientFunds instead of an exception.
	/// </summary>
	public static RestartCupModeResult RestartCupMode(ApiParams apiParams, GameStateData gs, RestartCupModeParams p)
	{
		var state = gs.GetDocument<CupModeState>(apiParams);
		var result = new RestartCupModeResult();
		result.Result = RestartCupModeResultType.None;

		if(state != null)
		{
			bool isCurrentCupActive = state.GetIsCurrentCupActive();
			bool validCosts = false;
			if(isCurrentCupActive)
			{
				try
				{
					// ValidateCosts is also the step that charges the player, so a successful
					// restart has already been paid for by the time Success is set.
					validCosts = ValidateCosts(apiParams, gs, state.Snapshot.RestartCost);
				}
				catch(InvalidTransformationException e)
				{
					#pragma warning disable 618
					// A failed cost check is logged and downgraded to InsufficientFunds. Both
					// throws in ValidateCosts happen before anything is deducted, so a rejected
					// restart leaves energy and balance unchanged.
					System.Console.WriteLine("Restart Cup Cost Error: " + e.ToString());
					validCosts = false;
				}
				
				if(validCosts)
				{
					result.Result = RestartCupModeResultType.Success;
					state.ResetActiveState(); // invalidates state refs from hereon
				}
				else
				{
					// Reached only when the cup is active and the cost check failed or threw.
					result.Result = RestartCupModeResultType.InsufficientFunds;
				}
			}
		}
		
		return result;
	}
	
	public struct EndCupModeParams : IParams
	{
		public string CupKey;
	}
	
	public class EndCupModeResult : IParams
	{
		public bool Success;
	}

	/// <summary>
	/// Ends a cup on request: Success is true only when a CupModeState exists and the cup named by
	/// p.CupKey is active, and only then is the active state reset; otherwise nothing changes.
	/// </summary>
	public static EndCupModeResult EndCupMode(ApiParams apiParams, GameStateData gs, EndCupModeParams p)
	{
		var state = gs.GetDocument<CupModeState>(apiParams);
		var result = new EndCupModeResult();
		result.Success = (state != null && state.GetIsCupActive(p.CupKey));
		
		if(result.Success)
		{
			state.ResetActiveState();
		}
		
		return result;
	}

	/***********************************************************************/
	/**                            End Cup Mode Support                       **/
	/***********************************************************************/

	/***********************************************************************/
	/**                         Daily Reward Support                       **/
	/***********************************************************************/
	public struct StartDailyRewardCycleParams : IParams
	{
		public SportsTimeTicks UtcNowTicks;
	}
	/// <summary>
	/// Opens a new daily-reward cycle when the current card is not active at the client's
	/// (validated) time. A Repeating schedule places the cycle on fixed spans measured from the
	/// tuning StartTime; a UserDates schedule starts the cycle at now. In both cases claimed days
	/// are cleared and the active reward list is taken from tuning. While a card is still active
	/// the call changes nothing.
	/// </summary>
	public static void StartDailyRewardCycle(ApiParams apiParams, GameStateData gameState, StartDailyRewardCycleParams p)
	{
		// The client time must fall within the energy time tolerance of the server clock; every
		// time-based transform in this class does this check before reading p.UtcNowTicks.
		ServerTime.ValidateClientTime(p.UtcNowTicks, apiParams.tuning.prices.EnergyBaseTimeTolerance);
		DailyRewardState rewardState = gameState.GetDocument<DailyRewardState>(apiParams);
		SportsTimeTicks now = p.UtcNowTicks;

		DailyRewardTuningData tuning = apiParams.tuning.dailyreward;

		if (!rewardState.IsCardActive(now))
		{
			//Reset the curer day to 0
			rewardState.ActualStartDay = 0;
			if (tuning.Schedule.Type == DailyRewardTuningData.ScheduleType.Repeating)
			{
				// A cycle lasts Frequency × Length. Example: a one-day Frequency and a Length of 7
				// give a 7-day span, and the cycle bounds are the start and end of the span that
				// contains now.
				long freqTicks = tuning.Schedule.Frequency.Ticks;
				TimeSpan overallTimespan = new TimeSpan(freqTicks * tuning.Schedule.Length);
				int timeSpansSince = SportsTime.GetTimeSpansSince(tuning.Schedule.StartTime, now.DateTime, overallTimespan);
				DateTime overallStartSpan = SportsTime.GetStartOfSpan(tuning.Schedule.StartTime, overallTimespan, timeSpansSince);
				// LastClaimPeriodStart is placed one Frequency before the cycle start, so the
				// stored last claim lies in the period before the cycle begins.
				rewardState.LastClaimPeriodStart = new SportsTimeTicks(overallStartSpan - tuning.Schedule.Frequency);
				rewardState.ScheduleStartTime = new SportsTimeTicks(overallStartSpan);
				rewardState.ScheduleEndTime = new SportsTimeTicks(SportsTime.GetEndOfSpan(tuning.Schedule.StartTime, overallTimespan, timeSpansSince));
				rewardState.Frequency = new SportsTimeTicks(freqTicks);
				// GetRewardDay is called only after ScheduleStartTime and Frequency have been
				// assigned above, so the start day is measured against the new cycle.
				rewardState.ActualStartDay = rewardState.GetRewardDay(now);
			}
			else if (tuning.Schedule.Type == DailyRewardTuningData.ScheduleType.UserDates)
			{
				// User-date cycles begin at the client time itself; ScheduleStartTime and
				// ScheduleEndTime are not assigned in this branch.
				rewardState.LastClaimPeriodStart = new SportsTimeTicks(now);
				rewardState.Frequency = new SportsTimeTicks(tuning.Schedule.Frequency.Ticks);
			}
			
			// Both schedule types end with an empty claimed-day list and the tuning's active
			// reward list, which ClaimDailyReward indexes into.
			rewardState.ClaimedDays = new List<int>();
			rewardState.RewardListKey = tuning.Schedule.ActiveRewardList;
		}
	}

	/// <summary>
	/// Result of ClaimDailyReward; rewards is left null when the selected list entry is null.
	/// </summary>
	public struct ClaimDailyRewardResult : IParams
	{
		public GeneralReward rewards;
	}
	
	public struct ClaimDailyRewardParams : IParams
	{
		public SportsTimeTicks UtcNowTicks;
	}
	
	/// <summary>
	/// Claims today's daily reward. CheckDailyReward must return OK, otherwise the call throws with
	/// that status in the message. The reward day must lie inside the active list; the entry picked
	/// is the one at the count of days already claimed. It is applied, then LastClaimPeriodStart
	/// moves to the start of that day's period and the day is appended to ClaimedDays.
	/// </summary>
	public static ClaimDailyRewardResult ClaimDailyReward(ApiParams apiParams, GameStateData gameState, ClaimDailyRewardParams p)
	{
		ServerTime.ValidateClientTime(p.UtcNowTicks, apiParams.tuning.prices.EnergyBaseTimeTolerance);
		ClaimDailyRewardResult result = new ClaimDailyRewardResult();

		DailyRewardTuningData tuning = apiParams.tuning.dailyreward;
		var rewardState = gameState.GetDocument<DailyRewardState>(apiParams);
		var now = p.UtcNowTicks;
		var claimStatus = rewardState.CheckDailyReward(now);
		
		if (claimStatus == DailyRewardClaimResult.OK)
		{
			var curRewardDay = rewardState.GetRewardDay(now);
			var claimedDays = rewardState.ClaimedDays.Count;
			// Example: with a 7-entry list, days 0 to 6 may be claimed and day 7 throws here.
			if (curRewardDay >= tuning.RewardLists[rewardState.RewardListKey].Count)
			{
				throw new InvalidTransformationException("Failed to attempt to "
												+ "ClaimDailyReward: No Claimable Day");
			}

			// The entry is chosen by how many days have been claimed, not by curRewardDay.
			// Example: after claims on days 0 and 2, a claim on day 5 pays the entry at index 2.
			var curReward = tuning.RewardLists[rewardState.RewardListKey][claimedDays];
			// A null entry grants nothing and leaves result.rewards null, but the day is still
			// recorded as claimed below.
			if (curReward != null)
			{
				GeneralReward reward = curReward.Rewards;
				GeneralReward.Apply(apiParams, gameState, reward);
				result.rewards = reward;
			}
			
			// The period start is the start of span number curRewardDay, counted in Frequency
			// steps from ScheduleStartTime; storing it as the last claim period start marks that
			// period as used.
			DateTime nextPeriodStart = SportsTime.GetStartOfSpan(new DateTime(rewardState.ScheduleStartTime),
			                                                     new TimeSpan(rewardState.Frequency),
			                                                     curRewardDay);

			rewardState.LastClaimPeriodStart = new SportsTimeTicks(nextPeriodStart);
			rewardState.LastClaimTimeStamp = new SportsTimeTicks(now);
			rewardState.ClaimedDays.Add(curRewardDay);
		}
		else
		{
			throw new InvalidTransformationException("Failed attempt to "
			                                         + "ClaimDailyReward: " 
			                                         + claimStatus);	
		}
		
		return result;
	}
	
	//NOTE: DEBUG ONLY
	public struct StepForwardDailyRewardDayParams : IParams
	{
		public SportsTimeTicks UtcNowTicks;
	}

	/// <summary>
	/// Debug helper that moves the stored start day back by one. The time check runs inside a
	/// ServerTime.FreezeGun scope set to the client's time, and the using block ends that scope
	/// before the state is changed.
	/// </summary>
	public static void StepForwardDailyRewardDay(ApiParams apiParams, GameStateData gameState, StepForwardDailyRewardDayParams p)
	{
		using (new ServerTime.FreezeGun(p.UtcNowTicks.DateTime))
		{
		  ServerTime.ValidateClientTime(p.UtcNowTicks, apiParams.tuning.prices.EnergyBaseTimeTolerance);
		}
		var rewardState = gameState.GetDocument<DailyRewardState>(apiParams);
		var now = p.UtcNowTicks;
		// Lowering ActualStartDay by one is the only change this helper makes to the reward state.
		rewardState.ActualStartDay--;
	}
	
	/***********************************************************************/
	/**                         Daily Trophy Support                       **/
	/***********************************************************************/
	public struct CreateDailyTrophyParams : IParams
	{
		public List<DailyTrophyTeam> opponents;
		public DailyTrophyType dailyTrophyType;
	}
	
	/// <summary>
	/// Creates the daily-trophy state only when none exists; if one is already running the call
	/// does nothing and the new opponents are ignored. The state captures the current random-source
	/// state, starts at server time, and gets the setup duration, the snapshot, a copy of the
	/// opponent list, and the matchmaking and archetype tables for the chosen trophy type.
	/// </summary>
	public static void CreateDailyTrophy(ApiParams apiParams, GameStateData gs, CreateDailyTrophyParams p)
	{
		DailyTrophyState state = gs.dailyTrophyState;
		
		if(state == null)
		{
			// The current state of apiParams.r is captured into the new document as a JObject when
			// it is created.
			state = new DailyTrophyState(JObject.FromObject(apiParams.r.GetState()));
			
			state.dailyTrophyType = p.dailyTrophyType;
			
			// The start time comes from the server clock; this transform takes no client time.
			state.StartTimeTicks = new SportsTimeTicks(ServerTime.UtcNowTicks);
			state.Duration = apiParams.tuning.dailytrophy.Setup.Duration;
			
			//copy snapshot and setup dicts
			state.tuningSnapshot = DeepCopy.Copy(apiParams.tuning.dailytrophy.Snapshot);
			// new List copies the list, so later changes to p.opponents do not add or remove teams
			// here; the team objects themselves are shared.
			state.teams = new List<DailyTrophyTeam>(p.opponents);
			// Matchmaking is chosen by the trophy type and placed into the snapshot's table next
			// to the archetypes.
			state.tuningSnapshot.Table.Matchmaking = DeepCopy.Copy(apiParams.tuning.dailytrophy.Matchmaking[p.dailyTrophyType]);
			state.tuningSnapshot.Table.TeamArchetypes = DeepCopy.Copy(apiParams.tuning.dailytrophy.TeamArchetypes);
			
			// Registering the document is what lets ClaimDailyTrophyReward and the match flow find
			// it through GetDocument.
			gs.SetDocument(apiParams, state);
		}
	}
	
	public class ClaimDailyTrophyRewardResult : IParams
	{
		public int finalRank;
		public IList<GeneralReward> rewards;
	}
	
	/// <summary>
	/// Settles a finished daily trophy. While the trophy is not complete it returns an empty reward
	/// list and keeps the state. Once complete it runs the final simulation, records the win or
	/// loss in the all-time record, overwrites the achievement stats with those totals, applies the
	/// tuning reward for the user's rank when one exists, and clears the state so a new trophy can
	/// be created.
	/// </summary>
	public static ClaimDailyTrophyRewardResult ClaimDailyTrophyReward(ApiParams apiParams, GameStateData gs)
	{
		DailyTrophyState state = gs.GetDocument<DailyTrophyState>(apiParams);
		
		ClaimDailyTrophyRewardResult result = new ClaimDailyTrophyRewardResult();
		result.rewards = new List<GeneralReward>();

		if(state.IsComplete())
		{
			GameStateProxy proxy = new GameStateProxy(gs);
			// The final standings come from simulating over a GameStateProxy wrapping the game
			// state; the user's rank is read from that result.
			SimUtil.SimState finalState = DailyTrophySim.UpdateDailyTrophy(proxy);
			int userRank = finalState.GetRank(finalState.userEntry);
			
			result.finalRank = userRank;
			Console.WriteLine("User Team finished in rank: " + userRank);
			
			TeamData td = gs.GetDocument<TeamData>(apiParams);
			// Only first place is a win; every other rank adds a loss to the all-time record for
			// this trophy type.
			if(userRank == 1)
			{
				td.dailyTrophyAlltime[state.dailyTrophyType].Wins++;
			}
			else
			{
				td.dailyTrophyAlltime[state.dailyTrophyType].Losses++;
			}

			var dtRecord = td.dailyTrophyAlltime[state.dailyTrophyType];
			var category = new string[]{"DailyTrophy",
											state.dailyTrophyType.ToString()};
			var nStats = gs.GetDocument<AchievementStatTracker>(apiParams);
			if(nStats != null)
			{
				// SetStat writes the all-time totals instead of incrementing. Example: 3 wins and
				// 2 losses set W=3, L=2, and Complete and GP both to 5, whatever the tracker held
				// before.
				nStats.SetStat(dtRecord.Wins, AchievementStat.W, category);
				nStats.SetStat(dtRecord.Losses, AchievementStat.L, category);
				nStats.SetStat((dtRecord.Wins + dtRecord.Losses), AchievementStat.Complete, category);
				nStats.SetStat((dtRecord.Wins + dtRecord.Losses), AchievementStat.GP, category);
			}
			UpdateAchievementState(apiParams, gs);

			string rewardKey = null;
			// The snapshot's PlaceRewards maps a rank to a reward key; a rank without an entry
			// gets no reward, though the trophy is still cleared below.
			if(state.tuningSnapshot.PlaceRewards.TryGetValue(userRank, out rewardKey))
			{
				Console.WriteLine("User Team received: " + rewardKey);
				
				LadderReward ladderReward;
				// The reward itself is looked up in the live tuning by trophy type and key, not in
				// the snapshot taken when the trophy was created; a missing key means no reward.
				if(apiParams.tuning.dailytrophy.Rewards[state.dailyTrophyType].TryGetValue(rewardKey,
				                                                                            out ladderReward))
				{
					GeneralReward reward = GeneralReward.CreateAndApplyFromLadderReward(apiParams, gs, ladderReward);
					
					// Titles are set only for ranks 1 to 3; other ranks keep whatever
					// CreateAndApplyFromLadderReward produced.
					switch(userRank)
					{
					case 1:
						{
							reward.Title = "1st Place";
							break;
						}
					case 2:
						{
							reward.Title = "2nd Place";
							break;
						}
					case 3:
						{
							reward.Title = "3rd Place";
							break;
						}
					}
					
					// The reward is tagged with its tuning key so the caller can identify which
					// placement reward it was.
					reward.Id = rewardKey;
					
					result.rewards.Add(reward);
				}
			}
			
			// Clearing the state lets the next CreateDailyTrophy build a new one, since that
			// method only creates when the state is null.
			gs.dailyTrophyState = null;
		}
		
		return result;
	}

	public struct TutorialCheckpointParams : IParams
	{
		public string checkpointId;
	}

	public struct TutorialRewardParams : IParams
	{
		public string rewardId;
	}
	
  /***********************************************************************/
  /**                         Match Number Support                       **/
  /***********************************************************************/
  public struct CreateMatchInputParams : IParams
  {
    /// <summary>
    /// Match request from the client: teams, id, game type, difficulty string, tournament id (used
    /// for TOURNAMENT) and the client start time, which is checked against the server clock.
    /// </summary>
    public TeamTypesDict<MatchInputData.Team> teams;
    public string matchID;
    public GameType gameType;
    public string difficulty;
    public string tournamentId;
    public SportsTimeTicks StartTime;
  }

  /// <summary>
  /// Prepares a match. It checks the client time and the tournament start rules, then picks the
  /// cost data and reward class for the game type. The very first game has no energy cost. Costs
  /// are charged through ValidateCosts; a failure returns false instead of throwing. On success the
  /// MatchInputData is stored with a server start time and a start analytics event is sent.
  /// WriteMatchResults depends on this stored input.
  /// </summary>
  public static bool CreateMatchInput(ApiParams apiParams, GameStateData gameState, CreateMatchInputParams inParams)
  {
    ServerTime.ValidateClientTime(inParams.StartTime, apiParams.tuning.prices.EnergyBaseTimeTolerance);
    var validateResults = MatchInputData.ValidateStartTime(inParams,
                                                           gameState.tournamentStates,
                                                           apiParams.tuning.tournament);
    // Start-time validation covers the tournament rules from tuning; an error from it rejects the
    // whole transform.
    if(validateResults.error)
    {
      throw new InvalidTransformationException(validateResults.errorMessage);
    }
    
    MatchInfoData matchInfo = null;
    MatchInputData matchInput = new MatchInputData();
    matchInput.teams = inParams.teams;
    matchInput.gameType = inParams.gameType;
    matchInput.Difficulty = inParams.difficulty;
    matchInput.TournamentID = inParams.tournamentId;

    switch(inParams.gameType)
    {
    // The tutorial game reuses the quick-match costs but never yields post-match rewards, because
    // GeneratePostMatchGeneralRewards returns null for NoReward.
    case GameType.INITIAL_TUTORIAL_GAME:
      matchInfo = apiParams.tuning.quickmatch.MatchInfo;
      matchInput.rewardClass = RewardGeneratorTuningData.RewardClass.NoReward;
      break;
    case GameType.QUICK_MATCH:
      matchInfo = apiParams.tuning.quickmatch.MatchInfo;
      //NOTE: THIS REQUIRES INPUT.DIFFICULTY TO MAP TO THE ENUM EXACTLY!!!
      matchInput.rewardClass = apiParams.tuning.rewardgenerator.GetRewardClassForDifficulty(inParams.difficulty);
      break;
    case GameType.DAILY_TROPHY:
      matchInfo = apiParams.tuning.dailytrophy.Setup.MatchInfo;
      matchInput.rewardClass = apiParams.tuning.rewardgenerator.GetRewardClassForDifficulty(inParams.difficulty);
      break;
    case GameType.TOURNAMENT:
      // Tournament costs come from the snapshot taken when the tournament was entered, so the
      // player must have entered that tournamentId through EnterTournament first.
      matchInfo = gameState.tournamentStates[inParams.tournamentId].TournamentSnapshotData.MatchCost;
      //NOTE: THIS REQUIRES INPUT.DIFFICULTY TO MAP TO THE ENUM EXACTLY!!!
      matchInput.rewardClass = apiParams.tuning.rewardgenerator.GetRewardClassForDifficulty(inParams.difficulty);
      break;
    case GameType.CUP_MODE:
      var state = gameState.GetDocument<CupModeState>(apiParams);
      // A cup match needs an active cup; its cost and reward class come from the cup copy stored
      // on the state, not from tuning.
      if(state != null && state.GetIsCurrentCupActive())
      {
        matchInfo = state.Cup.MatchInfo;
        matchInput.rewardClass = state.Cup.CupRewardClass;
      }
      else
      {
        throw new InvalidTransformationException("Attempting to Start Cup Mode Match with invalid Cup Data!");
      }
      break;
    default:
      throw new InvalidTransformationException("Unhandled GameType " + inParams.gameType.ToString());
    }
		

    if(matchInfo == null)
    {
      throw new InvalidTransformationException("matchInfo is null.  GameType: " + inParams.gameType.ToString());
    }

		// A team with no games played gets its first match free of energy. The zero is written
		// into the object DeepCopy.Copy returns, and any currency cost still applies.
		if (gameState.team.record.GamesPlayed == 0)
		{
			matchInfo = DeepCopy.Copy(matchInfo);
			matchInfo.energyCost = 0;
		}

    bool validCosts = false;
		// Cost failures are logged and turned into a false return. Both shown throws in
		// ValidateCosts happen before anything is deducted, so a false return leaves energy and
		// balance unchanged.
		try
    {
       validCosts = ValidateCosts(apiParams, gameState, matchInfo);
    }
    catch (InvalidTransformationException e)
    {
      #pragma warning disable 618
      System.Console.WriteLine("Match Input Cost Error: " + e.ToString());
      validCosts = false;
    }
      
    if (!validCosts)
    {
      return false;
    }
    
    // The stored start time comes from the server clock, not the client's StartTime that was
    // checked above.
    matchInput.startTicks = new SportsTimeTicks(ServerTime.UtcNowTicks);
    // WriteMatchResults later reads gameState.matchInputData and throws if it is missing, so this
    // step must come first.
    gameState.SetDocument<MatchInputData>(apiParams, matchInput);


    System.Text.StringBuilder sb = dortelor.tech.StaticStringBuilder.Init();
    // The event name is built as "games/match/", the match id, then "/Start".
    sb.Append("games/match/")
      .Append(inParams.matchID)
      .Append("/Start");
    var name = sb.ToString();
    Analytics.SendEventWithDefaults(name);

    return true;
  }

  /// <summary>
  /// Checks and charges a match cost in a fixed order: energy check, currency check, currency
  /// deduction, energy deduction. It returns true or throws; there is no false return. Example:
  /// energyCost 5 with energyLevel 3 throws "needed: 5 have: 3" before anything is deducted.
  /// </summary>
  private static bool ValidateCosts(ApiParams apiParams, GameStateData gameState, MatchInfoData matchInfo)
  {
    var energyDataForType = gameState.GetDocument<UserData>(apiParams).GetEnergyByType(matchInfo.energyType);
    var energyInfo = energyDataForType.GetCurrentEnergyData(apiParams.tuning);
    // The current energy level is derived from tuning by GetCurrentEnergyData, not read straight
    // from the stored level.
    if (energyInfo.energyLevel < matchInfo.energyCost)
    {
      throw new InvalidTransformationException(string.Format("Failed CreatePreSimData - Not enough energy - needed: {0} have: {1}", matchInfo.energyCost.ToString(), energyInfo.energyLevel.ToString()));
    }
      
    // A null currencyCost means the match costs energy only.
    if (matchInfo.currencyCost != null)
    {
      if (!gameState.GetDocument<UserData>(apiParams).currency.balance.SufficientFunds(matchInfo.currencyCost))
      {
        var necessaryFunds = matchInfo.currencyCost;
        var balance = gameState.GetDocument<UserData>(apiParams).currency.balance;
        // Currency types missing from the cost or the balance are shown as -1 in the message
        // rather than causing a lookup failure.
        throw new InvalidTransformationException(string.Format("Failed CreatePreSimData - Not enough currency - needed: {0}/{1} have: {2}/{3}",
                                                                necessaryFunds.ContainsKey(CurrencyType.Standard) ? necessaryFunds[CurrencyType.Standard] : -1,
                                                                necessaryFunds.ContainsKey(CurrencyType.Premium) ? necessaryFunds[CurrencyType.Premium] : -1,
                                                                balance.ContainsKey(CurrencyType.Standard) ? balance[CurrencyType.Standard] : -1,
                                                                balance.ContainsKey(CurrencyType.Premium) ? balance[CurrencyType.Premium] : -1));
      }
      var currency = gameState.GetDocument<UserData>(apiParams).currency;
      currency.SubtractFromBalance(gameState._id, matchInfo.currencyCost, true, CurrencyData.AnalyticsEventSink("PlayMatch", null));    
    }
    
    // Energy is taken only after the currency checks and deduction have passed, so an insufficient
    // balance never costs energy.
    energyDataForType.DecrementEnergyLevel(apiParams, matchInfo.energyCost, false);
      
    return true;            
  }
  /***********************************************************************/
  /**                         Video Rewards Support                      **/
  /***********************************************************************/
  public struct AddVideoRequestParams : IParams
  {
    /// <summary>
    /// The video request to store for a later reward.
    /// </summary>
    public VideoRequest request;
  }

  public struct PendingVideoRequestParams : IParams
  {
    public VideoRequest request;
  }

  /// <summary>
  /// Stores a video request as the pending one after setting its reward amount. "Premium" requests
  /// draw their amount at random from the reward generator's probabilities; every other type reads
  /// a fixed amount from the overrides table by provider and reward type. Any earlier pending
  /// request is replaced.
  /// </summary>
  public static void AddPendingVideoRequest(ApiParams apiParams, GameStateData gameState, PendingVideoRequestParams p)
  {
    Console.WriteLine("AddPendingVideoRequest " + p.request.GetId());
    OptimisticRewardState optimisticState = gameState.GetDocument<OptimisticRewardState>(apiParams);
    Console.WriteLine("rewardType :" + p.request.GetRewardType());
    // The type check is an ordinal, case-sensitive string comparison, so only the exact text
    // "Premium" takes the random path.
    if (p.request.GetRewardType().Equals("Premium"))
    {
      var probabilities = apiParams.tuning.rewardgenerator.EarnRewardsCurrencyProbabilities;
      // One value is drawn from the discrete distribution, and the first element of the result is
      // converted to the integer amount.
      var currency = apiParams.r.DiscretePDF(probabilities, 1);
      int amount = Convert.ToInt32(currency[0]);
      p.request.SetRewardAmount(amount);
    }
    else
    {
      // The fixed amount is looked up first by the request's provider and then by its reward type.
      int amount =  apiParams.tuning.prices.RewardedVideoProvidersAmountOverrides[p.request._provider][p.request.GetRewardType()];
      p.request.SetRewardAmount(amount);
    }
    
    Console.WriteLine("Add Pending Request :" + p.request);
    // Only one request can be pending; a second call before GiveThirdPartyRewardOptimistic
    // overwrites the first.
    optimisticState.pending = p.request;
  }

  public struct VideoRequestOutParams : IParams
  {
    public RewardData rewards;
  }

  /// <summary>
  /// Turns the pending video request into a reward. Without a pending request it logs and returns
  /// null rewards. Otherwise it builds a currency or energy reward from the request's type and
  /// amount, moves the request into the optimistic queue, clears pending, and grants it through
  /// GiveThirdPartyReward with the provider as both Type and Vendor.
  /// </summary>
  public static VideoRequestOutParams GiveThirdPartyRewardOptimistic(ApiParams apiParams,
    GameStateData gameState)
  {
    OptimisticRewardState optimisticState = gameState.GetDocument<OptimisticRewardState>(apiParams);
    VideoRequestOutParams outParams = new VideoRequestOutParams();
    outParams.rewards = null;
    VideoRequest request = optimisticState.pending;
    if (optimisticState.pending == null)
    {
      Console.WriteLine("the game state has an invalid pending video request");
      return outParams;
    }

    Console.WriteLine("AddVideoRequest " + request.GetId());
    Console.WriteLine("rewardType :" + request.GetRewardType());
    // The four type checks are separate ifs on exact strings; a type matching none of them leaves
    // outParams.rewards null.
    if (request.GetRewardType().Equals("Premium"))
    {
      CurrencyRewardData videoReward = new CurrencyRewardData();
      videoReward.Reward = new CurrencyDict();
      videoReward.Reward.Add(CurrencyType.Premium, request.GetRewardAmount());
      videoReward.RewardType = RewardType.Currency;
      outParams.rewards = videoReward;
    }
    
    if (request.GetRewardType().Equals("Standard"))
    {
      CurrencyRewardData videoReward = new CurrencyRewardData();
      videoReward.Reward = new CurrencyDict();
      videoReward.Reward.Add(CurrencyType.Standard, request.GetRewardAmount());
      videoReward.RewardType = RewardType.Currency;
      outParams.rewards = videoReward;
    }
    
    if (request.GetRewardType().Equals("Energy"))
    {
      EnergyRewardData reward = new EnergyRewardData();
      reward.RewardType = RewardType.Energy;
      reward.Reward.EnergyType = EnergyType.GameEnergy;
      reward.Reward.EnergyIncrement = request.GetRewardAmount();  
      outParams.rewards = reward;
    }

    if (request.GetRewardType().Equals("EventEnergy"))
    {
      // The nested "Reward = { ... }" initializer sets members on the Reward object the
      // EnergyRewardData already holds; it does not create a new one.
      var reward = new EnergyRewardData()
      {
        RewardType = RewardType.Energy,
        Reward = {
            EnergyType = EnergyType.EventEnergy,
            EnergyIncrement = request.GetRewardAmount()
        }
      };
      outParams.rewards = reward;
    }
    // add to request queue
    optimisticState.optimisticVideoRequests.Add(request);
    // Clearing pending makes a repeated call return early at the null check above instead of
    // granting twice.
    optimisticState.pending = null;
    Console.WriteLine("return " + outParams.rewards);

    var giveThirdParty = new GiveThirdPartyRewardParams()
    {
      _id = request.GetId(),
      Claimed = false,
      Reward = outParams.rewards,
      Type = request._provider,
      Vendor = request._provider,
    };
    // Claimed is false, so GiveThirdPartyReward does go on to apply the reward; with the provider
    // as Type, the revenue branch applies only when the provider string is "TapJoyReward".
    GiveThirdPartyReward(apiParams, gameState, giveThirdParty);
    return outParams;
  }

  public struct VideoRemoveParams : IParams
  {
    public string videoHash;
    public string _id;
  }

  /// <summary>
  /// Removes the first queued optimistic request whose id equals p.videoHash and stops there; if
  /// none matches it only logs.
  /// </summary>
  public static void RemoveVideoRequest(ApiParams apiParams, GameStateData gameState, VideoRemoveParams p)
  {
    OptimisticRewardState optimisticState = gameState.GetDocument<OptimisticRewardState>(apiParams);

    for (var i = 0; i < optimisticState.optimisticVideoRequests.Count; i++)
    {
      if (optimisticState.optimisticVideoRequests[i].GetId() == p.videoHash)
      {
        optimisticState.optimisticVideoRequests.RemoveAt(i);
        Console.WriteLine("RemoveVideoRequest removed:" + p.videoHash);
        return;
      }
    }
    Console.WriteLine("Could not find video with hash:" + p.videoHash);
    
  }
  
/***********************************************************************/
/**                         Store Offers                              **/
/***********************************************************************/
  public struct ActivateStoreOfferParams : IParams
  {
    public string offerKey;
    public string billingPlatform;
    public SportsTimeTicks UtcNowTicks;
  }

  /// <summary>
  /// Starts a store offer at the client time. An offer already in completedOffers throws, and so
  /// does any claim status other than OK_Unstarted, including an offer that is already running. On
  /// success the offer's reward is built, but not applied, and stored with the new offer state.
  /// </summary>
  public static void ActivateStoreOffer(ApiParams apiParams, GameStateData gameState, ActivateStoreOfferParams p)
  {
    ServerTime.ValidateClientTime(p.UtcNowTicks, apiParams.tuning.prices.EnergyBaseTimeTolerance);

    var state = gameState.GetDocument<StoreOfferState>(apiParams);

    var storeOffers = apiParams.tuning.storeoffers;
    if (state.completedOffers.Contains(p.offerKey))
    {
        throw new InvalidTransformationException("Cannot start claimed offer");
    }

    // The tuning passed here is the same storeOffers object read two lines above.
    var claimResult = state.CanClaimOffer(p.offerKey, p.UtcNowTicks, apiParams.tuning.storeoffers);
    
    if(claimResult == StoreOfferClaimResult.OK_Unstarted)
    {
        var generalOfferReward = CreateOfferGeneralReward(apiParams, gameState, p.offerKey, p.billingPlatform, storeOffers);
        state.CreateOfferState(p.offerKey, storeOffers, generalOfferReward, p.UtcNowTicks);
    }
    else
    {
        throw new InvalidTransformationException("Cannot start offer: " + p.offerKey + " Reason: " + claimResult);
    }
  }

/// <summary>
/// Builds the reward for an offer. Repeating offers take it from the store-offers RewardsList by
/// the offer's Reward key; one-time offers take the Reward of their IAP store item. Whichever
/// lookup applies, a missing key leaves rewardData null and the call throws with the offer's keys
/// in the message.
/// </summary>
private static GeneralReward CreateOfferGeneralReward(ApiParams apiParams, GameStateData gameState, string offerKey, string billingPlatform, StoreOfferTuningData storeOffers)
{
  LadderReward rewardData = null;
  var offer = storeOffers.OffersList[offerKey];
  // A repeating offer never reads IAPStoreItem here, and a one-time offer never reads the Reward
  // key.
  if(offer.Repeat)
  {
    if(!String.IsNullOrEmpty(offer.Reward) && apiParams.tuning.storeoffers.RewardsList.ContainsKey(offer.Reward))
    {
      rewardData = apiParams.tuning.storeoffers.RewardsList[offer.Reward];
    }
  }
  else if(!String.IsNullOrEmpty(offer.IAPStoreItem) &&  apiParams.tuning.prices.IAPStoreItems.ContainsKey(offer.IAPStoreItem))
  {
    rewardData = apiParams.tuning.prices.IAPStoreItems[offer.IAPStoreItem].Reward;
  }

  if(rewardData == null)
  {
    throw new InvalidTransformationException("Invalid tuning data! " + offerKey + " " + offer.IAPStoreItem + " "  + offer.Reward);
  }

  // CreateFromLadderReward only builds the reward; it is applied later by ClaimStoreOffer, unlike
  // the CreateAndApply variant used elsewhere.
  GeneralReward generalReward = GeneralReward.CreateFromLadderReward(apiParams, gameState, rewardData);
  return generalReward;
}

public struct ClaimStoreOfferParams : IParams
{
  public string offerKey;
  public string billingPlatform;
  public bool fromStore;
  public SportsTimeTicks UtcNowTicks;
}

public struct ClaimStoreOfferResult : IParams
{
  /// <summary>
  /// The offer state after the claim; it carries the reward and the bookkeeping fields.
  /// </summary>
  public StoreOfferState.OfferState claimedOfferState;
  /// <summary>
  /// Computed from claimedOfferState each time it is read, not stored separately.
  /// </summary>
  public GeneralReward reward {get {return claimedOfferState.generalRewards;}}
  public bool sucess;
}

/// <summary>
/// Claims a store offer. An offer not yet started is started on the spot and claimed in the same
/// call. An expired offer is moved to completed, then the call throws. Any other status except OK
/// throws. A successful claim counts up ClaimedCount, retires one-time offers, stamps
/// lastTimeClaimed, applies the reward unless the offer is tied to an IAP store item, and gives
/// repeating offers a new reward for their next claim.
/// </summary>
public static ClaimStoreOfferResult ClaimStoreOffer(ApiParams apiParams, GameStateData gameState, ClaimStoreOfferParams p)
{
	bool success = false;
    ServerTime.ValidateClientTime(p.UtcNowTicks, apiParams.tuning.prices.EnergyBaseTimeTolerance);

    var state = gameState.GetDocument<StoreOfferState>(apiParams);
    var now = p.UtcNowTicks;

    var storeOffers = apiParams.tuning.storeoffers;
    var claimResult = state.CanClaimOffer(p.offerKey,now.DateTime.Ticks , storeOffers);

    if(claimResult == StoreOfferClaimResult.OK_Unstarted)
    {
      var generalOfferReward = CreateOfferGeneralReward(apiParams, gameState, p.offerKey, p.billingPlatform, storeOffers);
      state.CreateOfferState(p.offerKey, storeOffers, generalOfferReward, now);
      // Promoting the status to OK lets the freshly started offer go through the normal claim path
      // below.
      claimResult = StoreOfferClaimResult.OK;
    }

    // Expired offers are moved from active to completed before the throw below.
    if (claimResult == StoreOfferClaimResult.OfferExpired)
    {
        state.completedOffers.Add(p.offerKey);
        state.activeOffers.Remove(p.offerKey);
    }

    if (claimResult != StoreOfferClaimResult.OK)
    {
        throw new InvalidTransformationException(string.Format("Offer {0}, cannot be claimed. Reason {1}", p.offerKey, claimResult));
    }

    var offerState = state.GetOfferData(p.offerKey);
    offerState.ClaimedCount++;

    // One-time offers move to completedOffers, which ActivateStoreOffer checks, so they cannot be
    // started again.
    if (!offerState.repeat)
    {
        state.completedOffers.Add(p.offerKey);
        state.activeOffers.Remove(p.offerKey);
    }

    // lastTimeClaimed is the value __DebugResetRepeatingOffers moves back by one frequency, which
    // ties it to how often a repeating offer can be claimed.
    offerState.lastTimeClaimed = now;
    if (offerState.generalRewards == null)
    {
        throw new InvalidTransformationException(string.Format("Offer {0} has invalid tuning data!", p.offerKey));
    }
    // Offers tied to an IAP store item are not applied here; only offers without one are granted
    // directly by this call.
    if(string.IsNullOrEmpty(offerState.IAPStoreItem))
    {
      GeneralReward.Apply(apiParams, gameState, offerState.generalRewards);
    }

    if(offerState.repeat)
    {
      // The next reward for a repeating offer is built now and stored on the offer state, ready
      // for the next claim.
      offerState.generalRewards = CreateOfferGeneralReward(apiParams, gameState, p.offerKey, p.billingPlatform, storeOffers);
    }

    success = true;
    return new ClaimStoreOfferResult() {claimedOfferState = offerState, sucess = success};
}
/***********************************************************************/
/**                         Tournament Support                        **/
/***********************************************************************/

  public struct EnterTournamentParams : IParams
  {
    /// <summary>
    /// TournamentUID is not read by EnterTournament; entries are keyed by TournamentName.
    /// </summary>
    public string TournamentUID;
    public string TournamentName;
    public SportsTimeTicks StartTime;
  }

  /// <summary>
  /// Enters a scheduled tournament at the client's start time. It rejects a tournament already held
  /// under the same name and one not in the tuning list. It stores a copy of the tuning snapshot,
  /// an instance built for the start time, the tuning signature, and a finalize time after the end.
  /// That finalize time is EndTime plus a grace period plus a random per-client delay.
  /// </summary>
  public static void EnterTournament(ApiParams apiParams, GameStateData gameState, EnterTournamentParams p)
  {
    ServerTime.ValidateClientTime(p.StartTime, apiParams.tuning.prices.EnergyBaseTimeTolerance);
    TournamentStates tournamentStates = gameState.GetDocument<TournamentStates>(apiParams);

    // Entries are keyed by tournament name, so a name cannot be entered again while its entry is
    // still in tournamentStates.
    if(tournamentStates.ContainsKey(p.TournamentName))
    {
      throw new InvalidTransformationException("EnterTournament - Attempt to call before Tournament has been completed.  User already in tournament:" + p.TournamentName);
    }

    var schedule = apiParams.tuning.tournament.TournamentList;
    if(!schedule.Contains(p.TournamentName))
    {
      throw new InvalidTransformationException("EnterTournament - Tournament is not in tournaments.Schedule." + p.TournamentName);
    }

    // Set start time and clone everything needed locally
    TournamentState tournamentState = new TournamentState();
    TournamentData data = apiParams.tuning.tournament.TournamentDict[p.TournamentName];
    // The snapshot goes through DeepCopy.Copy, and match costs are later read from this stored
    // copy by CreateMatchInput.
    tournamentState.TournamentSnapshotData = DeepCopy.Copy(data.Snapshot);

    // Update UI Name (May not always equal Tuning.Name)
    TournamentStartData startData = TournamentStartData.CreateTournamentInstance(p.TournamentName,
                                                                                                data,
                                                                                                p.StartTime.DateTime,
                                                                                                apiParams.tuning.tournament.UpcomingStartTimeWindow);
    // A null instance means one could not be created for that start time and window, and the entry
    // is refused.
    if(startData == null)
    {
      throw new InvalidTransformationException("CreateTournamentInstance - Failed to create tournament:" + p.TournamentName);
    }
    tournamentState.TournamentInstanceData = startData;

    // Set our tuning signature so we can detect if our tuning no matches in the future
    tournamentState.tuningSignature = apiParams.tuningSignature;

    // Compute FinalizationTimeSpan
    var finalizationClientDelaySeconds = apiParams.r.Next(apiParams.tuning.tournament.FinalizationClientDelayMinSeconds,
                                                          apiParams.tuning.tournament.FinalizationClientDelayMaxSeconds);
    // Example: a 300-second grace period and a drawn delay of 45 give a finalize time 345 seconds
    // after EndTime.
    var finalizeSeconds = apiParams.tuning.tournament.FinalizationGracePeriodSeconds +
                             finalizationClientDelaySeconds;
    var endTimeSpan = tournamentState.TournamentInstanceData.EndTime + 
                          TimeSpan.FromSeconds(finalizeSeconds);

    tournamentState.FinalizeSpanTicks = new SportsTimeTicks(endTimeSpan);

    // Save instance data
    tournamentStates.Add(p.TournamentName, tournamentState, data.Snapshot);
  }

  public struct FinalizeTournamentParams : IParams
  {
    public string TournamentName;
    public string TournamentUID;
    public string PlaceRewardKey;
  }

  public struct FinalizeTournamentResult : IParams
  {
    public GeneralReward reward;
  }

  /// <summary>
  /// Closes an entered tournament and pays a placement reward. The stored UID must equal the one
  /// passed in, and the tournament must be Completed at server time; otherwise, or when the name is
  /// unknown, it throws. A completed tournament is archived, and a non-empty PlaceRewardKey applies
  /// that reward from the stored snapshot; an empty key returns a null reward.
  /// </summary>
  public static FinalizeTournamentResult FinalizeTournament(ApiParams apiParams, GameStateData gameState, FinalizeTournamentParams p)
  {
    GeneralReward reward = null;

    TournamentStates tournamentStates = gameState.GetDocument<TournamentStates>(apiParams); 
    if(tournamentStates.ContainsKey(p.TournamentName))
    {
      TournamentState state = tournamentStates[p.TournamentName];
      if(state.UID != p.TournamentUID)
      {
        throw new InvalidTransformationException("FinalizeTournament - TournamentUID and TournamentName mismatch." + p.TournamentName);
      }
      else if(state.GetActiveState(ServerTime.UtcNow) == ActiveTournamentState.Completed)
      {
        // The entry is archived before the reward is applied.
        tournamentStates.Archive(p.TournamentName);
        if(!String.IsNullOrEmpty(p.PlaceRewardKey))
        {
            // The reward comes from the snapshot stored at entry, so later tuning changes do not
            // alter it.
            LadderReward ladderReward = state.TournamentSnapshotData.PlaceRewards[p.PlaceRewardKey];
            reward = GeneralReward.CreateAndApplyFromLadderReward(apiParams, gameState, ladderReward);
        }
      }
      else
      {
        throw new InvalidTransformationException("FinalizeTournament - tournament is not Complete:" + p.TournamentName);
      }
    }
    else
    {
      throw new InvalidTransformationException("FinalizeTournament - failed to find tournament:" + p.TournamentName);
    }

    return new FinalizeTournamentResult {reward = reward};
  }

  public class __DebugQuickPlayCupMatchParams : IParams
  {
    public MatchResult result;
    public string cupKey;
  }

  public struct CreatePlayerParams : IParams
  {
    public PlayerRole role;
    public ItemRank rank;
  }

  /// <summary>
  /// Debug entry point that forwards the requested role and rank to the helper.
  /// </summary>
  public static void __DebugCreatePlayer(ApiParams apiParams, GameStateData gameState, CreatePlayerParams p)
  {
    __DebugCreatePlayerHelper(apiParams, gameState, p.role, p.rank);
  }

  /// <summary>
  /// Creates one player from the database for the inventory; any exception is logged to the console
  /// and then rethrown.
  /// </summary>
  public static void __DebugCreatePlayerHelper(ApiParams apiParams, GameStateData gameState, PlayerRole role, ItemRank rank)
  {
    try
    {
      PlayerInfo.CreatePlayerFromDBForInventory(apiParams, gameState, role, rank);
    }
    catch(Exception e)
    {
      Console.WriteLine(e.ToString());
      throw e;
    }
  }

  /// <summary>
  /// Each rank helper below picks a role by casting apiParams.r.Next(4) to PlayerRole and creates a
  /// player of the named rank.
  /// </summary>
  public static void __DebugCreateBronzePlayer(ApiParams apiParams, GameStateData gameState){ __DebugCreatePlayerHelper(apiParams, gameState, (PlayerRole)apiParams.r.Next(4), ItemRank.Bronze);}
  public static void __DebugCreateSilverPlayer(ApiParams apiParams, GameStateData gameState){ __DebugCreatePlayerHelper(apiParams, gameState, (PlayerRole)apiParams.r.Next(4), ItemRank.Silver);}
  public static void __DebugCreateGoldPlayer(ApiParams apiParams, GameStateData gameState){ __DebugCreatePlayerHelper(apiParams, gameState, (PlayerRole)apiParams.r.Next(4), ItemRank.Gold);}
  public static void __DebugCreatePlatinumPlayer(ApiParams apiParams, GameStateData gameState){ __DebugCreatePlayerHelper(apiParams, gameState, (PlayerRole)apiParams.r.Next(4), ItemRank.Platinum);}
  public static void __DebugCreateAllStarPlayer(ApiParams apiParams, GameStateData gameState){ __DebugCreatePlayerHelper(apiParams, gameState, (PlayerRole)apiParams.r.Next(4), ItemRank.AllStar);}
  public static void __DebugCreateSuperstarPlayer(ApiParams apiParams, GameStateData gameState){ __DebugCreatePlayerHelper(apiParams, gameState, (PlayerRole)apiParams.r.Next(4), ItemRank.Superstar);}
  public static void __DebugCreateChampionPlayer(ApiParams apiParams, GameStateData gameState){ __DebugCreatePlayerHelper(apiParams, gameState, (PlayerRole)apiParams.r.Next(4), ItemRank.Champion);}
  
  public struct __DebugDebugCreatePlayersParams : IParams
  {
    public List<string> _templateIDs;
  }
  
  /// <summary>
  /// Creates one inventory player per template id, in list order, and returns them; the list is
  /// pre-sized to the id count.
  /// </summary>
  public static List<PlayerData> __DebugCreatePlayersList(ApiParams apiParams, GameStateData gameState, __DebugDebugCreatePlayersParams p)
  {
    List<PlayerData> players = new List<PlayerData>(p._templateIDs.Count);
    p._templateIDs.ForEach(templateID => 
                           {
                             players.Add(PlayerInfo.CreatePlayerFromDBForInventory(apiParams, gameState, templateID));
                           });
    return players;
  }
  
  /// <summary>
  /// Same as __DebugCreatePlayersList with the created players discarded.
  /// </summary>
  public static void __DebugCreatePlayers(ApiParams apiParams, GameStateData gameState, __DebugDebugCreatePlayersParams p)
  {
    __DebugCreatePlayersList(apiParams, gameState, p);
  }

  /// <summary>
  /// Debug shortcut that feeds a made-up result with 2 goals against the opponent with cupModeId
  /// "0" straight into cup progress. Team record, stats and rewards are untouched, since only
  /// UpdateCupModeProgress runs.
  /// </summary>
  public static void __DebugQuickPlayCupMatch(ApiParams apiParams, GameStateData gameState, __DebugQuickPlayCupMatchParams p)
	{
	  var result = new WriteMatchResultsParams
	  {
		  goals = 2, // Stub value just to complete match
		  matchResult = p.result,
	  };
	  
	  var matchInput = new MatchInputData
	  {
		  teams = new TeamTypesDict<MatchInputData.Team>
		  {
				{TeamType.Opponent, new MatchInputData.Team{cupModeId = "0"}},
		  },
	  };
 
	  var state = gameState.GetDocument<CupModeState>(apiParams);
	  state.UpdateCupModeProgress(result, matchInput);
	}
	
	/// <summary>
	/// Debug shortcut for a daily-trophy match: a made-up result is passed straight to
	/// UpdateDailyTrophy with an out-params value whose LadderRewards list starts empty.
	/// </summary>
	public static void __DebugQuickDailyTrophyMatch(ApiParams apiParams, GameStateData gameState, __DebugQuickPlayCupMatchParams p)
	{
	  var result = new WriteMatchResultsParams
	  {
		  goals = 2, // Stub value just to complete match
		  matchResult = p.result,
	  };
	  
	  var opponentRecord = new WriteMatchResultsOutParams(){LadderRewards = new List<GeneralReward>()};
	  var state = gameState.GetDocument<DailyTrophyState>(apiParams);
	  state.UpdateDailyTrophy(result, ref opponentRecord, gameState, apiParams);
  }

  /// <summary>
  /// Debug helper that removes every player not in the lineup.
  /// </summary>
  public static void __DebugClearUnusedCards(ApiParams apiParams, GameStateData gameState)
  {
    var user = gameState.GetDocument<UserData>(apiParams);
    
    var lineupIds = gameState.team.lineup.players;
    var unusedPlayers = new List<PlayerData>();
    // Players are gathered into a separate list first and removed afterwards, so gameState.players
    // is not changed while its Values are being enumerated.
    foreach(var p in gameState.players.Values)
    {
      if(!lineupIds.Contains(p._id))
      {
        unusedPlayers.Add(p);        
      }
    }

    for(int i = 0, n = unusedPlayers.Count; i < n; i++)
    {
      gameState.RemoveTransformPlayer(apiParams, unusedPlayers[i]._id, gameState.GetDocument<TeamData>(apiParams));
    }
  }
  
  /// <summary>
  /// Debug helper that sets both game energy and event energy to zero.
  /// </summary>
  public static void __DebugClearEnergy(ApiParams apiParams, GameStateData gameState)
  {
    var user = gameState.GetDocument<UserData>(apiParams);
    var gameEnergy = user.GetEnergyByType(EnergyType.GameEnergy);
    var eventEnergy = user.GetEnergyByType(EnergyType.EventEnergy);
    gameEnergy.SetEnergyLevel(apiParams, 0);
    eventEnergy.SetEnergyLevel(apiParams, 0);
  }

	/// <summary>
	/// Emptying completedOffers lets one-time offers pass the completedOffers checks in
	/// ActivateStoreOffer and ClaimStoreOffer again.
	/// </summary>
	public static void __DebugUnClaimOneTimeOffers(ApiParams apiParams, GameStateData gameState)
	{
		var offers = gameState.GetDocument<StoreOfferState>(apiParams);
		offers.completedOffers = new List<string>();
	}

	/// <summary>
	/// Debug helper that moves lastTimeClaimed of each active repeating offer back by its
	/// frequency. Example: a 24-hour frequency sets lastTimeClaimed to 24 hours before the server's
	/// now.
	/// </summary>
	public static void __DebugResetRepeatingOffers(ApiParams apiParams, GameStateData gameState)
	{
		var offers = gameState.GetDocument<StoreOfferState>(apiParams);
		foreach(var offer in offers.activeOffers)
		{
			if(offer.Value.repeat)
			{
				offer.Value.lastTimeClaimed = new SportsTimeTicks(ServerTime.UtcNow.AddTicks(-offer.Value.frequency.DateTime.Ticks));
			}
		}
	}
	
	/// <summary>
	/// Forwards to Fusion.RebalanceTeam with the same arguments.
	/// </summary>
	public static void RebalanceTeam(ApiParams apiParams, GameStateData state)
	{
	  Fusion.RebalanceTeam(apiParams, state);
	}

  class FusionAnalyticsEventData
  {

  } 

  /// <summary>
  /// basePlayerID is the player that receives the fusion; fodderPlayerIDs are the players fed into
  /// it.
  /// </summary>
  public struct FuseParams : IParams
  {
    public string basePlayerID;
    public List<string> fodderPlayerIDs;
  }

  /// <summary>
  /// Fuses fodder players into a base player. Missing players or a base listed among its own fodder
  /// make the call send a failure event and throw. The cost comes from the fodder list; an
  /// insufficient balance sends a failure event and returns success=false without throwing.
  /// Otherwise the cost is deducted first and then Fusion.FusePlayers runs, its single result
  /// passed through CombineFusionResults.
  /// </summary>
  public static PlayerProgressionResults Fuse(ApiParams apiParams, GameStateData gameState, FuseParams inParams)
  {
    // helper lambda to help analytics event-sink for success and failure cases.
    Action<bool, string, bool> fuseFailure = (cond, FailureType, throwException) =>
                                              {
                                                // The helper does nothing when cond is false, so
                                                // each call below reads as an assertion that sends a
                                                // failure event and, when asked, throws.
                                                if (cond)
                                                {
                                                    System.Text.StringBuilder sb = dortelor.tech.StaticStringBuilder.Init();
                                                    sb.Append("economy.sink.Fuse");
                                                    var eventType = sb.ToString();
                                                    Analytics.AddEventDataString("Result", "fail");
                                                    Analytics.AddEventDataString("FailureType", FailureType);
                                                    Analytics.SendEventWithDefaults(eventType);
                                                    
                                                    
                                                    if(throwException)
                                                    {
                                                      throw new InvalidTransformationException("Fuse failed " + FailureType);
                                                    }
                                                }
                                               };
    PlayerData basePlayer = gameState.GetTransformPlayerData(apiParams, inParams.basePlayerID);
    // Both checks run before any fodder lookup, so a missing base player stops the call before its
    // fodder list is touched.
    fuseFailure(basePlayer == null, "baseplayerID not found in gameState", true);
    fuseFailure(inParams.fodderPlayerIDs.Contains(inParams.basePlayerID), "basePlayer contained within fodder list!", true);
    PlayerDataDict fullPlayerList = gameState.players;
    List<PlayerData> fodderList = new List<PlayerData>();
    for (int i = 0, n = inParams.fodderPlayerIDs.Count; i < n; ++i)
    {
      // The key is checked before the indexer on the next line, so an unknown fodder id produces
      // the failure event and exception rather than a lookup error.
      fuseFailure(!fullPlayerList.ContainsKey(inParams.fodderPlayerIDs[i]), "Fodder players not found in gamestate", true);      
      PlayerData fodderPlayer = fullPlayerList[inParams.fodderPlayerIDs[i]];
      // A fodder entry holding null is left out of the cost list, but its id is still passed to
      // FusePlayers below.
      if (fodderPlayer != null)
      {
        fodderList.Add(fodderPlayer);
      }
    }

    // The price depends only on the fodder players, not on the base player.
    var costOfFusion = Fusion.GetCostOfFusion(apiParams.tuning, fodderList);
    ZendaTro.Util.Debug.Log("Cost of Fusion is: {0} Standard", costOfFusion[CurrencyType.Standard]);
      
    var user = gameState.GetDocument<UserData>(apiParams);
    var currency = user.currency;
    if (currency.balance.SufficientFunds(costOfFusion))
    {
      ZendaTro.Util.Debug.Log("We have sufficient funds for fusion, subtracting {0} Standard", costOfFusion[CurrencyType.Standard]);
        // The balance is reduced before fusion runs; the analytics lambda looks each fodder player
        // up again by id to describe the spent cards.
        currency.SubtractFromBalance(gameState._id, costOfFusion, true,
                                     CurrencyData.AnalyticsEventSink("Fuse",
					                                                 () => 
                                                                     {
                                                                          // get each fodder player and package them all up in a list to add to the analytics end event data.
                                                                          var fodderPlayers = new List<Analytics_CardData>();
                                                                          foreach(var fodder in inParams.fodderPlayerIDs)
                                                                          {
                                                                            var response = gameState.GetTransformPlayerData(apiParams, fodder);
                                                                            fodderPlayers.Add(new Analytics_CardData(response));
                                                                          }
                                                                          var c = new Analytics_EventInfo();
                                                                          c.stringDataParams.Add("Result", "success");
                                                                          c.stringDataParams.Add("FailureType", "none");
                                                                          
                                                                          var fodderPlayersPackageSuccess = JsonConvert.SerializeObject(fodderPlayers);
                                                                          c.stringDataParams.Add("FodderCards", fodderPlayersPackageSuccess);
                                                                          
                                                                          // get the target player's data and package it all up to package with the analytics event.
                                                                          var basePlayerData = new Analytics_CardData(basePlayer);
                                                                          var basePlayerDataContainer = JsonConvert.SerializeObject(basePlayerData);
                                                                          c.stringDataParams.Add("TargetCard", basePlayerDataContainer);

                                                                          return c;
                                                                     }));
    }
    else
    {
      fuseFailure(true, "Insufficient funds", false);
      return new PlayerProgressionResults {success = false};
    }

    ZendaTro.Util.Debug.Log("Fusing...");
    var xpGranted = Fusion.FusePlayers(apiParams, gameState, basePlayer, inParams.fodderPlayerIDs);
    // The single fusion result is wrapped in a list so it goes through the same combine step as a
    // multi-result fusion.
    var finalResults = Fusion.CombineFusionResults(new List<PlayerProgressionResults> { { xpGranted } });
    if (finalResults.success)
    {
      ZendaTro.Util.Debug.Log("Fusion was successful");
      ZendaTro.Util.Debug.Log(basePlayer.firstName + " " + basePlayer.lastName + " received " + xpGranted.xpDelta + "xp");
      ZendaTro.Util.Debug.Log(basePlayer.firstName + " " + basePlayer.lastName + " requires " + basePlayer.GetRequiredXpForNextLevel(apiParams.tuning.playerlevels) + "xp to level up at level" + basePlayer.GetLevel(apiParams.tuning.playerlevels));
    }

    return finalResults;
  }

  public struct SwapRequest : IParams
  {
    public string playerA_Id;
    public string playerB_Id;

    /// <summary>
    /// Builds a request from two player ids.
    /// </summary>
    public SwapRequest(string PlayerA_Id, string playerB_Id)
    {
      this.playerA_Id = PlayerA_Id;
      this.playerB_Id = playerB_Id;
    }

    /// <summary>
    /// Builds a request from two players, keeping only their ids.
    /// </summary>
    public SwapRequest(PlayerData playerA, PlayerData playerB)
    {
      this.playerA_Id = playerA._id;
      this.playerB_Id = playerB._id;
    }
  }

  /// <summary>
  /// Swaps two players between their team lists and exchanges their teamSlot values.
  /// TeamInfo.CanSwapPlayers must accept the pair, otherwise the call throws with both roles in the
  /// message.
  /// </summary>
  public static void SwapPlayers (ApiParams apiParams, GameStateData state, SwapRequest request)
  {
    var teamData = state.GetDocument<TeamData>(apiParams);

    // Each player's list is found by id, so the two players may sit in different lists or in the
    // same one.
    var playerASlots = teamData.GetPlayerList(request.playerA_Id);
    var playerBSlots = teamData.GetPlayerList(request.playerB_Id);

    var playerA = state.GetTransformPlayerData(apiParams, request.playerA_Id);
    var playerB = state.GetTransformPlayerData(apiParams, request.playerB_Id);

    // The players are passed to CanSwapPlayers as B, then A.
    if(TeamInfo.CanSwapPlayers(teamData, playerB, playerA))
    {
      ZendaTro.Util.Debug.Log("Swapped {0} {1} {2} for {3} {4} {5}", playerA.lastName, 
                playerA.teamSlot, playerA.role, playerB.lastName, playerB.teamSlot, playerB.role);

      // Player B's index is read before the first write. If both players share one list [A, X, B],
      // slotB is 2; writing B at index 0 gives [B, X, B], then A at index 2 gives [B, X, A].
      // Looking B up after that write would find index 0 instead.
      var slotBindex = playerBSlots.IndexOf(playerB._id);
      playerASlots[playerASlots.IndexOf(playerA._id)] = playerB._id;
      playerBSlots[slotBindex] = playerA._id;
      
      // The teamSlot values are exchanged as well, so each player's slot field matches the list
      // position it now holds.
      var tempSwapSlot = playerB.teamSlot;
      playerB.teamSlot = playerA.teamSlot;
      playerA.teamSlot = tempSwapSlot;
    }
    else
    {
      throw new InvalidTransformationException(
        "SwapPlayers: invalid role " + playerB.role + " for " + playerA.role
      );
    }
  }

  public struct GetSingleRewardOutParams : IParams
  {
    public PlayerData playerCard;
  }

  public struct RetrieveActiveRewardPoolOutParams : IParams
  {
    public RewardPool pool;
  }

  /// <summary>
  /// Third-party reward description; Claimed set to true makes GiveThirdPartyReward return without
  /// doing anything.
  /// </summary>
  public struct GiveThirdPartyRewardParams : IParams
  {
    public string _id;
    public RewardData Reward;
    public bool Claimed;
    public string Type;
    public string Vendor;
  }

  /// <summary>
  /// Grants a third-party reward that is not yet claimed. It sends a revenue event named
  /// "revenue/advertising/" plus the Type, with a revenue figure that stays 0 except for
  /// "TapJoyReward" currency rewards. It then tags the reward's source and applies it through
  /// GiveRewardImplementation.
  /// </summary>
  public static void GiveThirdPartyReward(ApiParams apiParams, GameStateData gameState, GiveThirdPartyRewardParams inParams)
  {
    if (inParams.Claimed)
    {
      return;
    }
    System.Text.StringBuilder sbVideoCountEvent = dortelor.tech.StaticStringBuilder.Init();
    sbVideoCountEvent.Append("revenue/advertising/");
    sbVideoCountEvent.Append(inParams.Type);
    string videoCountEvent = sbVideoCountEvent.ToString();

    int revenue = 0; //We want to make sure everybody gets data for all tapjoy RV placements, but don't currently have any values so RV is 0 value.
      
    // For this case the revenue is the first currency entry's value times the tuning rate for Type
    // and Vendor. Convert.ToInt32 rounds to the nearest integer: 100 × 0.014 = 1.4 gives 1.
    if (inParams.Type == "TapJoyReward" && inParams.Reward.RewardType == RewardType.Currency)
    {
      CurrencyRewardData currencyReward = (CurrencyRewardData)inParams.Reward;
      float conversionRate = apiParams.tuning.prices.ThirdPartyRewardConversionRates[inParams.Type][inParams.Vendor];
      revenue = Convert.ToInt32(currencyReward.Reward.First().Value * conversionRate);
    }

    Analytics.SendEventWithDefaults(videoCountEvent, revenue);

    // The source tag is set on the reward object the caller passed in.
    inParams.Reward.RewardSource = "thirdparty";
    GiveRewardImplementation(apiParams, gameState, inParams.Reward);
  }

  /// <summary>
  /// Writes the executing assembly path to the console and changes no state.
  /// </summary>
  public static void noop(ApiParams apiParams, GameStateData gameState)
  {
    System.Console.WriteLine(ExecTransaction.GetAssemblyPath());
  }

  //App Pause and Resume are just stubs for now
  public static void ApplicationPause(ApiParams apiParams, GameStateData gameState)
  {
  }

  public static void ApplicationResume(ApiParams apiParams, GameStateData gameState)
  {
  }

  /// <summary>
  /// playerID names the player to edit; changes maps attribute names to new values.
  /// </summary>
  public struct UpdatePlayerInfoParams : IParams
  {
    public string playerID;
    public Dictionary<string, object> changes;
  }

  /// <summary>
  /// Applies client edits to a player's name and number. Only "FirstName", "LastName" and "Number"
  /// are accepted; any other key throws, and changes made to the player earlier in the loop are not
  /// undone before the throw. Once every change is applied, the player must pass Validate or the
  /// call throws.
  /// </summary>
  public static void UpdatePlayerInfo(ApiParams apiParams, GameStateData gameState, UpdatePlayerInfoParams inParams)
  {
    PlayerData playerTarget = gameState.GetTransformPlayerData(apiParams, inParams.playerID);
    if (playerTarget == null)
    {
      throw new InvalidTransformationException("playerID not found in gameState");
    }
      
    List<string> editable = new List<string>(){"FirstName", "LastName", "Number"};
    
    foreach (KeyValuePair<string, object> pair in inParams.changes)
    {
      if (editable.Contains(pair.Key))
      {
        switch (pair.Key)
        {
          case "FirstName":
          {
            // The as cast gives null for a value that is not a string, so a non-string name
            // becomes null and is left for Validate to catch.
            playerTarget.firstName = pair.Value as string;
            break;
          }
          case "LastName":
          {
            playerTarget.lastName = pair.Value as string;
            break;
          }
          case "Number":
          {
            // (int) is an unboxing cast, so the value must be a boxed Int32; any other boxed
            // numeric type throws InvalidCastException.
            playerTarget.number = (int) pair.Value;
            break;
          }
          default:
          {
            break;   
          }
        }
      }
      else
      {
        throw new InvalidTransformationException("Attempt to modify invalid player attribute: " + pair.Key);
      }
    }

    // Validation runs once, after all edits, so individual fields are not checked as they are set.
    if (!playerTarget.Validate())
    {
      throw new InvalidTransformationException("Transformed player was not valid");
    }
  }

  public struct UpdateTeamNameParams : IParams
  {
    public string name;

    /// <summary>
    /// Builds the params from a team name.
    /// </summary>
    public UpdateTeamNameParams(string ourName)
    {
      this.name = ourName;
    }
  }
	
  public struct UpdateTeamTextureParams : IParams
  {
    public string textureId;

    /// <summary>
    /// Builds the params from a texture id.
    /// </summary>
    public UpdateTeamTextureParams(string id)
    {
      this.textureId = id;
    }
  }
	
	public struct UpdateTeamPaletteParams : IParams
  {
    public string paletteId;

    /// <summary>
    /// Builds the params from a palette id.
    /// </summary>
    public UpdateTeamPaletteParams(string id)
    {
      this.paletteId = id;
    }
  }
	
  /// <summary>
  /// Sets the team name, then sends a customize analytics event carrying the new name.
  /// </summary>
  public static void UpdateTeamName(ApiParams apiParams, GameStateData gameState, UpdateTeamNameParams inParams)
  {
    TeamData teamTarget = gameState.GetDocument<TeamData>(apiParams);
    teamTarget.name = inParams.name;
    string eventType = "UI.customize.namechanged";
    Analytics.AddEventDataString("NewTeamName", inParams.name);
    Analytics.SendEventWithDefaults(eventType);
  }
  
  /// <summary>
  /// Sets the team texture, then sends a customize analytics event carrying the new texture id.
  /// </summary>
  public static void UpdateTeamTexture(ApiParams apiParams, GameStateData gameState, UpdateTeamTextureParams inParams)
  {
    TeamData teamTarget = gameState.GetDocument<TeamData>(apiParams);
    teamTarget.textureId = inParams.textureId;
    string eventType = "UI.customize.texturechanged";
    Analytics.AddEventDataString("NewTextureId", inParams.textureId);
    Analytics.SendEventWithDefaults(eventType);
  }
	
	/// <summary>
	/// Sets the team palette, then sends a customize analytics event carrying the new palette id.
	/// </summary>
	public static void UpdateTeamPalette(ApiParams apiParams, GameStateData gameState, UpdateTeamPaletteParams inParams)
  {
    TeamData teamTarget = gameState.GetDocument<TeamData>(apiParams);
    teamTarget.paletteId = inParams.paletteId;
    string eventType = "UI.customize.palettechanged";
    Analytics.AddEventDataString("NewPaletteId", inParams.paletteId);
    Analytics.SendEventWithDefaults(eventType);
  }

  /// <summary>
  /// Options for a new team; the texture id decides which CreateNewTeam overload is used.
  /// </summary>
  public struct CreateNewTeamParams : IParams
  {
    public string optionalTeamTextureId;
    public string optionalTeamPaletteId;
    public IItemPool<PlayerType> players;
    public bool doGiveCurrency;
    public string privateCode;
  }
  
  /// <summary>
  /// Builds a new user and team in the game state. Without a texture id the team's own defaults are
  /// used; with one, the given texture and palette are passed in. The team becomes the TeamData
  /// document, and its id is copied to the user's teamid and to the game state's _id. When
  /// doGiveCurrency is set, the tuning's starting currency is written with SetBalance.
  /// </summary>
  public static void CreateNewTeam(ApiParams apiParams, GameStateData gameState, CreateNewTeamParams teamParams)
  {
    Console.WriteLine("Creating new Team!");
    if(gameState == null)
    {
    	gameState = GameStateData.CreateEmpty();
    }
    gameState.user = TeamInfo.CreateNewUser(apiParams, teamParams);
    TeamData trT;
    if (teamParams.optionalTeamTextureId == null)
    {
      trT = TeamInfo.CreateNewTeam(apiParams, gameState, teamParams.players);
      teamParams.optionalTeamTextureId = trT.textureId;
      teamParams.optionalTeamPaletteId = trT.textureId;
    }
    else
    {
      trT = TeamInfo.CreateNewTeam(apiParams, gameState, teamParams.players, teamParams.optionalTeamTextureId, teamParams.optionalTeamPaletteId);
    }
    gameState.SetDocument<TeamData>(apiParams, trT);
    gameState.GetDocument<UserData>(apiParams).teamid = trT._id;
    // The game state id becomes the team id; later currency calls in this class pass
    // gameState._id, so it must be set before the balance call below.
    gameState._id = trT._id;
    if(teamParams.doGiveCurrency)
    {
      // SetBalance writes the new-team currency as the balance instead of adding to it.
      gameState.user.currency.SetBalance(gameState._id, apiParams.tuning.prices.NewTeamCurrency, false, CurrencyData.AnalyticsEventSource("NewTeamCurrency", null));
    }
  }

  /// <summary>
  /// Draws one card from the pool, gives it a document id and adds it to the inventory. A null pool
  /// returns an output with a null playerCard and changes nothing.
  /// </summary>
  private static GetSingleRewardOutParams GiveSingleRewardFromPool(ApiParams apiParams, GameStateData gameState, RewardPool activeRewardPool)
  {
    GetSingleRewardOutParams output = new GetSingleRewardOutParams();
    if (activeRewardPool != null)
    {
      output.playerCard = RewardGenerator.AwardFromPool(apiParams.r, activeRewardPool, apiParams.tuning.playerdb);
      output.playerCard._id = apiParams.CreateDocId<PlayerData>(output.playerCard);
      gameState.AddTransformPlayerDataToInventory(apiParams, output.playerCard);
    }
    return output;
  }

  /// <summary>
  /// Same as GiveSingleRewardFromPool, but draws through AwardBonusFromPool.
  /// </summary>
  private static GetSingleRewardOutParams GiveSingleBonusRewardFromPool(ApiParams apiParams, GameStateData gameState, RewardPool activeRewardPool)
  {
    GetSingleRewardOutParams output = new GetSingleRewardOutParams();
    if (activeRewardPool != null)
    {
      output.playerCard = RewardGenerator.AwardBonusFromPool(apiParams.r, activeRewardPool, apiParams.tuning.playerdb);
      output.playerCard._id = apiParams.CreateDocId<PlayerData>(output.playerCard);
      gameState.AddTransformPlayerDataToInventory(apiParams, output.playerCard);
    }
    return output;
  }

  /// <summary>
  /// Picks a random amount of one currency for the match result, adds it to the balance with a
  /// "PostMatchResult" event, and returns the amount granted.
  /// </summary>
  private static int GiveRandomCurrency(ApiParams apiParams, GameStateData gameState, RewardGeneratorData rewardgenerator, MatchResult matchResult, CurrencyType type)
  {
    int currency = RewardGenerator.AwardRandomCurrency(apiParams.r, rewardgenerator, matchResult, type);
    UserData user = gameState.GetDocument<UserData>(apiParams);
    CurrencyDict cDict = new CurrencyDict();
    cDict[type] = currency;
    user.currency.AddToBalance(gameState._id, cDict, true, CurrencyData.AnalyticsEventSource("PostMatchResult",
                                                                                             () => 
                                                                                             {
                                                                                                var c = new Analytics_EventInfo();
                                                                                                c.eventType = Analytics.AnalyticEventType.CustomEvent;
                                                                                                c.stringDataParams.Add("contents", matchResult.ToString());
                                                                                                return c;
                                                                                              }));
    return currency;
  }

  /// <summary>
  /// Bonus twin of GiveRandomCurrency: the amount comes from AwardRandomBonusCurrency and the event
  /// source is "PostMatchResultBonus".
  /// </summary>
  private static int GiveRandomBonusCurrency(ApiParams apiParams, GameStateData gameState, RewardGeneratorData rewardgenerator, MatchResult matchResult, CurrencyType type)
  {
    int currency = RewardGenerator.AwardRandomBonusCurrency(apiParams.r, rewardgenerator, matchResult, type);
    UserData user = gameState.GetDocument<UserData>(apiParams);
    CurrencyDict cDict = new CurrencyDict();
    cDict[type] = currency;
    user.currency.AddToBalance(gameState._id, cDict, true, CurrencyData.AnalyticsEventSource("PostMatchResultBonus",
                                                                                             () => 
                                                                                             {
                                                                                                var c = new Analytics_EventInfo();
                                                                                                c.eventType = Analytics.AnalyticEventType.CustomEvent;
                                                                                                c.stringDataParams.Add("contents", matchResult.ToString());
                                                                                                return c;
                                                                                              }));
    return currency;
  }

  /// <summary>
  /// Builds and applies post-match rewards for the reward class. NoReward returns null. Otherwise
  /// it fills a pool from the class's generator and the player database, grants
  /// CardsWon[matchResult] cards, then bonus cards while the pool still has bonus cards left, then
  /// Standard and Premium currency. The currency comes from the bonus path when the pool has bonus
  /// currency and from the normal path otherwise.
  /// </summary>
  private static GeneralReward GeneratePostMatchGeneralRewards(ApiParams apiParams, GameStateData gameState, MatchResult matchResult, RewardGeneratorTuningData.RewardClass rewardClass)
  {
    if (rewardClass == RewardGeneratorTuningData.RewardClass.NoReward)
      return null;

    RewardGeneratorData rewardGenerator = apiParams.tuning.rewardgenerator.GetRewardGeneratorForDifficulty(rewardClass);
    RewardPool activeRewardPool = RewardGenerator.CreatePool(apiParams.r, rewardGenerator, apiParams.tuning.playerdb, matchResult);
    GeneralReward generalreward = new GeneralReward();
    generalreward.Currency = new Dictionary<CurrencyType, int>();
    generalreward.PlayerCards = new List<PlayerData>();
    // Example: a CardsWon entry of 3 for this result adds three cards, each already placed in the
    // inventory by the helper.
    for (int i = 0; i < rewardGenerator.CardsWon[matchResult]; i++)
    {
      generalreward.PlayerCards.Add(GiveSingleRewardFromPool(apiParams, gameState, activeRewardPool).playerCard);
    }

    // BonusCardsLeft is checked once, before the loop; the loop count itself comes from
    // BonusCardsWon for the result.
    if (activeRewardPool.BonusCardsLeft > 0)
    {
      generalreward.BonusPlayerCards = new List<PlayerData>();
      for (int i = 0; i < rewardGenerator.BonusCardsWon[matchResult]; i++)
      {
        generalreward.BonusPlayerCards.Add(GiveSingleBonusRewardFromPool(apiParams, gameState, activeRewardPool).playerCard);
      }
    }

    // Bonus and normal currency are exclusive: both currency types come from the same path.
    if (activeRewardPool.BonusCurrency > 0)
    {
      generalreward.Currency[CurrencyType.Standard] = GiveRandomBonusCurrency(apiParams, gameState, rewardGenerator, matchResult, CurrencyType.Standard);
      generalreward.Currency[CurrencyType.Premium] = GiveRandomBonusCurrency(apiParams, gameState, rewardGenerator, matchResult, CurrencyType.Premium);
    }
    else
    {
      generalreward.Currency[CurrencyType.Standard] = GiveRandomCurrency(apiParams, gameState, rewardGenerator, matchResult, CurrencyType.Standard);
      generalreward.Currency[CurrencyType.Premium] = GiveRandomCurrency(apiParams, gameState, rewardGenerator, matchResult, CurrencyType.Premium);
    }

    return generalreward;
  }

  public struct SellCardParams : IParams
  {
    /// <summary>
    /// Card ids mapped to their item type; only Player entries can be sold.
    /// </summary>
    public SortedDictionary<string, InventoryItemType> cardsToSellDict;
  }
  
  /// <summary>
  /// Sells cards for currency. A zero-length price dictionary returns false before anything is
  /// removed. Each Player entry is removed from the inventory and team, then the whole resale price
  /// is added in one balance change, with the card count in the event. Any non-Player entry makes
  /// the call return false at that point.
  /// </summary>
  public static bool SellCards(ApiParams apiParams, GameStateData gameState, SellCardParams inParams)
  {

    // The price is computed from the whole request before any card is removed, since the removals
    // below would take the cards out of the game state.
    CurrencyDict returnDict = Inventory.GetResalePriceOfCards(apiParams, gameState, inParams);
    if (returnDict.Count == 0)
    {
      return false;
    }
    
    // A SortedDictionary is enumerated in sorted key order, so removals happen in that order, not
    // in the order the client sent.
    foreach (KeyValuePair<string, InventoryItemType> IDPair in inParams.cardsToSellDict)
    {
      switch(IDPair.Value)
      {
      case InventoryItemType.Player:
        {
          gameState.RemoveTransformPlayer(apiParams, IDPair.Key, gameState.GetDocument<TeamData>(apiParams));
          break;
        }
      default:
      {
        ZendaTro.Util.Debug.Log("unhandled card sell case");
        //really just a safety in case we get added a card type that has been omitted.
        return false;
      }
        
      }
    }
    
    CurrencyData currency = gameState.GetDocument<UserData>(apiParams).currency;
    currency.AddToBalance(gameState._id, returnDict, true, 
                          CurrencyData.AnalyticsEventSource("SellCards", 
		                                    () => 
		                                    {
		                                        var c = new Analytics_EventInfo();
		                                        c.eventType = Analytics.AnalyticEventType.CustomEvent;
		                                        c.stringDataParams.Add("contents", inParams.cardsToSellDict.Count.ToString()) ;
		                                        return c;
		                                    }));

    return true;
  }
  
  /// <summary>
  /// Returns true when each fodder player shares at least one skill key with the base player.
  /// Example: a base with Pace and Shot accepts a fodder with Shot but rejects one with only
  /// Tackle. An empty fodder list returns true.
  /// </summary>
  public static bool IsValidStatTransfer(ApiParams apiParams, GameStateData gameState, FuseParams inParams)
  {
    PlayerData basePlayer = gameState.GetTransformPlayerData(apiParams, inParams.basePlayerID);
    var baseSkillList = basePlayer.skills.Keys.ToList();
    foreach (var fodderPlayerID in inParams.fodderPlayerIDs)
    {
      PlayerData fodderPlayer = gameState.GetTransformPlayerData(apiParams, fodderPlayerID);
      var fodderPlayerSkills = fodderPlayer.skills.Keys.ToList();
      bool success = baseSkillList.Any(bSkill => fodderPlayerSkills.Any(fSkill => fSkill == bSkill));
      if (!success)
      {
        return false;
      }
    }
    return true;
  }
  
  /// <summary>
  /// Returns true as soon as any fodder player's rank is Gold or higher in ItemRank order; with
  /// only lower ranks, or no fodder, it returns false.
  /// </summary>
  public static bool ShouldShowFusionWarningForRank(ApiParams apiParams, GameStateData gameState, FuseParams inParams)
  {
    foreach (var fodderPlayerID in inParams.fodderPlayerIDs)
    {
      PlayerData fodderPlayer = gameState.GetTransformPlayerData(apiParams, fodderPlayerID);
      if (fodderPlayer.rank >= ItemRank.Gold)
      {
        return true;
      }
    }
    
    return false;
  }
  
  public static bool IsBasePlayerMaxed(ApiParams apiParams, GameStateData gameState, FuseParams inParams)
  {
    return false;
  }

  /// <summary>
  /// basePlayerID is the player to evolve; fodderPlayerID is the player consumed.
  /// </summary>
  public struct EvoParams : IParams
  {
    public string basePlayerID;
    public string fodderPlayerID;
  }
  
  /// <summary>
  /// Evolves a base player using one fodder player. A missing base player, or a pair that
  /// Evolution.CanEvolePlayer rejects given the current lineup, sends a failure event and throws.
  /// The price depends on the base player; an insufficient balance sends a failure event and
  /// returns false. Otherwise the cost is deducted first and Evolution.Evolve's result is returned.
  /// </summary>
  public static bool Evolve(ApiParams apiParams, GameStateData gameState, EvoParams inParams)
  {
    // helper lambda to help analytics event-sink for success and failure cases.
    Action<bool, string, bool> evolveFailure = (cond, FailureType, throwException) =>
                                              {
                                                if (cond)
                                                {
                                                    System.Text.StringBuilder sb = dortelor.tech.StaticStringBuilder.Init();
                                                    sb.Append("economy.sink.fusion.evolve");
                                                    var eventType = sb.ToString();
                                                    Analytics.AddEventDataString("Result", "fail");
                                                    Analytics.AddEventDataString("FailureType", FailureType);
                                                    Analytics.SendEventWithDefaults(eventType);
                                                    
                                                    
                                                    if(throwException)
                                                    {
                                                      throw new InvalidTransformationException("Evolve failed " + FailureType);
                                                    }
                                                }
                                               };
                                               
    PlayerData basePlayer = gameState.GetTransformPlayerData(apiParams, inParams.basePlayerID);
    PlayerData fodderPlayer = gameState.GetTransformPlayerData(apiParams, inParams.fodderPlayerID);
    
    evolveFailure(basePlayer == null, "basePlayer not found", true);
    // The lineup ids go to CanEvolePlayer along with both players, so its decision can take the
    // lineup into account.
    evolveFailure(!Evolution.CanEvolePlayer(basePlayer, fodderPlayer, gameState.team.lineup.players), "Evolution.CanEvolePlayer returns false", true);
    
    
    bool evolveSuccessful = false;
    {
      // Unlike fusion, the evolution price is derived from the base player, not the fodder.
      var costOfEvo = Evolution.GetCostOfEvolution(apiParams.tuning.prices, basePlayer);
      ZendaTro.Util.Debug.Log("Cost of evolution is: {0} Standard", costOfEvo[CurrencyType.Standard]);
        
      var user = gameState.GetDocument<UserData>(apiParams);
      var currency = user.currency;
      if (currency.balance.SufficientFunds(costOfEvo))
      {
        ZendaTro.Util.Debug.Log("We have sufficient funds for evolution, subtracting {0} Standard", costOfEvo[CurrencyType.Standard]);
        currency.SubtractFromBalance(gameState._id, costOfEvo, true,
                                     CurrencyData.AnalyticsEventSink("Evolve",
					                                                 () => 
                                                                     {
                                                                        var c = new Analytics_EventInfo();

                                                                        // General case events.
                                                                        c.eventType = Analytics.AnalyticEventType.CustomEvent;
                                                                        c.stringDataParams.Add("Result", "success");
                                                                        c.stringDataParams.Add("FailureType", "none");
                                                                        
                                                                        var fodderPlayerData = new Analytics_CardData(fodderPlayer);
                                                                        var fodderPlayerDataContainer = JsonConvert.SerializeObject(fodderPlayerData);
                                                                        c.stringDataParams.Add("FodderCard", fodderPlayerDataContainer);
                                                                        
                                                                        
                                                                        var basePlayerData = new Analytics_CardData(basePlayer);
                                                                        var basePlayerDataContainer = JsonConvert.SerializeObject(basePlayerData);

                                                                        c.stringDataParams.Add("TargetCard", basePlayerDataContainer);


                                                                        return c; 
                                                                     }));
      }
      else
      {
          evolveFailure(true, "Insufficient funds", false);
          // evolveSuccessful is still false here, so the insufficient-funds path returns false
          // without throwing.
          return evolveSuccessful;
      }
    }

    evolveSuccessful = Evolution.Evolve(apiParams, gameState, basePlayer, fodderPlayer);
    return evolveSuccessful;
  }

  /// <summary>
  /// Applies one RewardData by its RewardType and returns the inventory items created. Currency,
  /// Cards and CardPack rewards go through CardGen and add the produced items to the list. Energy
  /// adds energy directly and adds nothing to the list. Player rewards create the player from the
  /// database and place it in the inventory. An unmatched type returns an empty list.
  /// </summary>
  private static InventoryItemList GiveRewardImplementation(ApiParams apiParams, GameStateData gameState, RewardData rewardData)
  {
    var rewardList = new InventoryItemList();
    UserData user = gameState.GetDocument<UserData>(apiParams);

    if (rewardData.RewardType == RewardType.Currency)
    {
      ZendaTro.Util.Debug.Log("Currency Reward");
      CurrencyRewardData currency = (CurrencyRewardData)rewardData;
      CurrencyItemData item = CardGen.GenerateCurrencyCard(apiParams, gameState, currency.Reward);
      rewardList.Add(item);
    }
    else if (rewardData.RewardType == RewardType.Energy)
    {
      ZendaTro.Util.Debug.Log("Energy Reward");
      var rewardInfo = (EnergyRewardData)rewardData;
      user.GetEnergyByType(rewardInfo.Reward.EnergyType).IncrementEnergyLevel(apiParams, rewardInfo.Reward.EnergyIncrement);
    }
    else if (rewardData.RewardType == RewardType.Cards)
    {
      ZendaTro.Util.Debug.Log("Cards Reward");
      var cardReward = (CardsRewardData)rewardData;
      foreach(var card in cardReward.Reward)
      {
        InventoryItemData tempCard = CardGen.GenerateCard(apiParams, gameState, card.GenData, card.CardType);
        rewardList.Add(tempCard);
      }
    }
    else if (rewardData.RewardType == RewardType.CardPack)
    {
      ZendaTro.Util.Debug.Log("Pack Reward");
      var packReward = (CardPackRewardData)rewardData;
      var cardList = CardGen.GenerateCardPack(apiParams, gameState, packReward.PackType);
      // Every generated item in the pack is copied into the returned list.
      cardList.GetAll<InventoryItemData>().ForEach(card => 
                                                   {
                                                     rewardList.Add(card);
                                                   });
    }
    else if (rewardData.RewardType == RewardType.Player)
    {
      ZendaTro.Util.Debug.Log("Player Reward");
      var playerReward = (PlayerRewardData)rewardData;
      // The new player is put into the returned list and into the inventory.
      PlayerData newPlayer = PlayerInfo.CreatePlayerFromDB(apiParams, playerReward.TemplateId);
      rewardList.Add(newPlayer);
      gameState.AddTransformPlayerDataToInventory(apiParams, newPlayer);
    }
    return rewardList;
  }

  /// <summary>
  /// Increments the session counter; on the first session it also sends one initial-grant event per
  /// currency in the balance, carrying that currency's amount.
  /// </summary>
  public static void IncrementSessionNumber(ApiParams apiParams, GameStateData gameState)
  {
    UserData user = gameState.GetDocument<UserData>(apiParams);
    ++user.sessionNumber;

    //send grant analytics event
    if (user.sessionNumber == 1)
    {
			// The keys are copied into a list first, and each is then used to read its amount from
			// the balance in the loop.
			var keys = new System.Collections.Generic.List<CurrencyType>(user.currency.balance.Keys);
			for(int i = 0,n = keys.Count; i < n; ++i)
			{
				System.Text.StringBuilder sb = dortelor.tech.StaticStringBuilder.Init();
				sb.Append("economy/");
				sb.Append(keys[i].ToString());
				sb.Append("/source/initialGrant");
				var type = sb.ToString();
				Analytics.SendEventWithDefaults(type, user.currency.balance[keys[i]]);
			}
    }
  }

  public struct UpdateLastSeenVersionParams : IParams
  {
    public string version;
  }

  /// <summary>
  /// Stores the client's reported version string as the last version seen.
  /// </summary>
  public static void UpdateLastSeenVersion(ApiParams apiParams, GameStateData gameState, UpdateLastSeenVersionParams inParams)
  {
    UserData user = gameState.GetDocument<UserData>(apiParams);
    user.lastVersionSeen = inParams.version;
  }

  public struct RatingResponseParams : IParams
  {
    public RatingPromptState.Response response;
    public long responseTime;
    public int gamesPlayed;
  }

  /// <summary>
  /// Hands the rating-prompt response straight to RatingPromptState.UpdateData.
  /// </summary>
  public static void UpdateRatingResponse(ApiParams apiParams, GameStateData gameState, RatingResponseParams inParams)
  {
    RatingPromptState state = gameState.GetDocument<RatingPromptState>(apiParams);
    state.UpdateData(inParams);
  }

  /// <summary>
  /// Counts a started game; this counter is separate from the team record that WriteMatchResults
  /// updates.
  /// </summary>
  public static void IncrementGamesCount(ApiParams apiParams, GameStateData gameState)
  {
    UserData user = gameState.GetDocument<UserData>(apiParams);
    ++user.gamesStarted;
  }

  /// <summary>
  /// Purchase details from the store client; PurchaseCurrency reads the platform, type, bundle and
  /// receipt fields and the currency type.
  /// </summary>
  public struct PurchaseCurrencyParams : IParams
  {
    public string BillingPlatform;
    public string BundleID;
    public string Receipt;
    public string ReceiptID;
    public IAPStoreItemType StoreItemType;
    public CurrencyType CurrencyType;
    public byte Level;
    public int SessionTime;
    public int SessionNumber;
    public int PremiumBalance;
    public int StandardBalance;
    public string KochavaID;
    public string GooglePlayPurchaseData;
    public string GooglePlayDataSignature;
  }

  public struct PurchaseCurrencyParamsOut : IParams
  {
    public int AmountPurchased;
    public BonusReward PurchaseBonusReward;
  }

  /// <summary>
  /// Grants an in-app purchase. The bundle id is resolved to an item name through the billing
  /// platform's store for this item type, then to the IAP store item. With a null Receipt nothing
  /// is granted or recorded. Otherwise it adds the item's currency, applies its reward, applies any
  /// active purchase bonus, and records the receipt id under the bundle id.
  /// </summary>
  public static PurchaseCurrencyParamsOut PurchaseCurrency(ApiParams apiParams, GameStateData gameState,
    PurchaseCurrencyParams inParams)
  {
    var outParams = new PurchaseCurrencyParamsOut();

    UserData user = gameState.GetDocument<UserData>(apiParams);
    var currency = user.currency;
    string itemName = apiParams.tuning.prices.IAPStores[inParams.BillingPlatform][inParams.StoreItemType].IdToItemNameMap[inParams.BundleID];
    IAPStoreItem iapStoreItem = apiParams.tuning.prices.IAPStoreItems[itemName];

    if(inParams.Receipt != null)
    {
      if (iapStoreItem.Currency != null)
      {
        // The analytics cost is the item's KochavaPrice as an integer scaled by the revenue split
        // from tuning.
        currency.AddToBalance(gameState._id, iapStoreItem.Currency, true,
                              CurrencyData.AnalyticsEventSource("iap." + itemName, 
			                                  () => 
                                                            {
									                              double split = 0.7; // google percentage
                                                                  split = apiParams.tuning.prices.RevenueSplit["Google"];
									                              return new Analytics_EventInfo()
									                              {
										                              eventType = Analytics.AnalyticEventType.IAPEvent,
										                              stringDataParams =
										                              {
											                              {"cost", (Convert.ToInt32(iapStoreItem.KochavaPrice) * split).ToString()},
											                              {"purchaseData", inParams.GooglePlayPurchaseData},
											                              {"dataSignature", inParams.GooglePlayDataSignature},
											                              {"currency", inParams.CurrencyType.ToString()},
											                              {"itemName", itemName}
										                              },
										                              intDataParams =
										                              {
											                              {"amount", iapStoreItem.Currency[inParams.CurrencyType]}
										                              }
									                              };
                                                            }));

        // AmountPurchased reports only the purchased currency type from the item's currency.
        outParams.AmountPurchased = iapStoreItem.Currency[inParams.CurrencyType];
      }
      if (iapStoreItem.Reward != null)
      {
        var generalReward = GeneralReward.CreateAndApplyFromLadderReward(apiParams, gameState, iapStoreItem.Reward);
        // When the item also has a Reward, AmountPurchased is overwritten with that reward's
        // amount of the purchased currency type.
        outParams.AmountPurchased = generalReward.Currency[inParams.CurrencyType];
      }
      // The first active, non-exhausted bonus listing this item applies; its redemption count
      // starts from 0 when absent. Example: no entry yet becomes 1.
      PurchaseBonus activeBonus = TransformApi.GetActivePurchaseBonus(apiParams.tuning, gameState.purchaseHistoryData);
      if (activeBonus != null && activeBonus.BonusRewards.ContainsKey(itemName))
      {
        var bonusReward = activeBonus.BonusRewards[itemName];
        outParams.PurchaseBonusReward = bonusReward;
        int redemptionsSoFar;
        gameState.purchaseHistoryData.purchaseBonusesRedeemed.TryGetValue(activeBonus.Name, out redemptionsSoFar);
        gameState.purchaseHistoryData.purchaseBonusesRedeemed[activeBonus.Name] = redemptionsSoFar + 1;
        switch (bonusReward.BonusRewardType)
        {
          case BonusRewardType.Energy:
            // An Energy bonus raises maximum energy by the bonus amount.
            gameState.user.energy.IncrementMaxEnergy(apiParams, bonusReward.Amount, true);
            break;
          case BonusRewardType.Currency:
            break;
          default:
            break;
        }        
      }

      // Receipt ids are kept per bundle id; the list is created the first time a bundle is bought.
      if (!gameState.purchaseHistoryData.purchaseRecords.ContainsKey(inParams.BundleID))
      {
        gameState.purchaseHistoryData.purchaseRecords[inParams.BundleID] = new List<string>();
      }
      gameState.purchaseHistoryData.purchaseRecords[inParams.BundleID].Add(inParams.ReceiptID);
    }
    
    return outParams;
  }

  public struct CheckSufficientFundsParams : IParams
  {
    public CurrencyDict price;
  }

  /// <summary>
  /// Answers whether the balance covers the price, without deducting anything.
  /// </summary>
  public static bool CheckSufficientFunds(ApiParams apiParams, GameStateData gameState, CheckSufficientFundsParams inParams)
  {
    CurrencyData currency = gameState.GetDocument<UserData>(apiParams).currency;
    return currency.balance.SufficientFunds(inParams.price);
  }

  public struct PurchaseCardPackParams : IParams
  {
    public string cardPackType;
  }

  /// <summary>
  /// Buys a card pack. CanPurchase decides and supplies the price; the price is deducted and the
  /// pack is then generated. A failed check logs and returns null instead of a list.
  /// </summary>
  public static InventoryItemList PurchaseCardPack(ApiParams apiParams, GameStateData gameState, PurchaseCardPackParams inParams)
  {
    CurrencyDict price;
    var cardList = new InventoryItemList();
    if(CardPackStoreItem.CanPurchase(gameState.user, apiParams.tuning, inParams.cardPackType, out price))
    {
        CurrencyData currency = gameState.GetDocument<UserData>(apiParams).currency;
        // The lambda captures the cardList variable, not its current value: it reads whatever
        // cardList holds when it runs, and the generated pack is assigned only after
        // SubtractFromBalance returns.
        currency.SubtractFromBalance(gameState._id, price, true, CurrencyData.AnalyticsEventSink("cardpack." + inParams.cardPackType, 
                                                                                         () => 
                                                                                          {
                                                                                            
                                                                                            // get each card that has been generated to put in the analytics event sink.

                                                                                            var playerDataCollection = cardList.GetAll<InventoryItemData>();
                                                                                            var piles = new List<Analytics_CardData>();
                                                                                            foreach(var pile in playerDataCollection)
                                                                                            {
                                                                                              if (pile.inventoryItemType == InventoryItemType.Player)
                                                                                              {
                                                                                                var card = (PlayerData)pile;
                                                                                                piles.Add(new Analytics_CardData(card));
                                                                                              }
                                                                                            }

                                                                                            var c = new Analytics_EventInfo();
                                                                                            c.eventType = Analytics.AnalyticEventType.PurchaseEvent;
                                                                                            {
                                                                                              // package the list up raw and stick it in the analytics container.
                                                                                              var packageCardContents = JsonConvert.SerializeObject(piles);
                                                                                              c.stringDataParams.Add("contents", packageCardContents);
                                                                                              c.ConvertToPurchaseData(price);
                                                                                            }

                                                                                            return c;
                                                                                          }));
        cardList = CardGen.GenerateCardPack(apiParams, gameState, inParams.cardPackType);
    }
    else
    {
      ZendaTro.Util.Debug.Log("Insufficient funds!!!", new object[]{});
      cardList = null;
    }
    return cardList;
  }

  public struct PurchaseEnergyParams : IParams
  {
    public string energyChangeType;
    public EnergyType type;
  }

  /// <summary>
  /// Buys an energy refill from the energy store. An unknown store key returns false; an
  /// insufficient balance logs and returns false. Otherwise the price is deducted and then
  /// ProvisionEnergy grants energy of the requested type.
  /// </summary>
  public static bool PurchaseEnergy(ApiParams apiParams, GameStateData gameState, PurchaseEnergyParams inParams)
  {
    if (!apiParams.tuning.prices.EnergyStore.StoreItems.ContainsKey(inParams.energyChangeType))
    {
      return false;
    }

    CurrencyData currency = gameState.GetDocument<UserData>(apiParams).currency;
    CurrencyDict price = apiParams.tuning.prices.EnergyStore.StoreItems[inParams.energyChangeType].Price;
    if (currency.balance.SufficientFunds(price))
    {
      currency.SubtractFromBalance(gameState._id, price, true, CurrencyData.AnalyticsEventSink("energyrefill", 
                                                                                      () => 
                                                                                       {
                                                                                            var c = new Analytics_EventInfo();
                                                                                            c.eventType = Analytics.AnalyticEventType.PurchaseEvent;
                                                                                            c.ConvertToPurchaseData(price);
                                                                                            return c;
                                                                                       }));
      Energy.ProvisionEnergy(apiParams, gameState, inParams.type, inParams.energyChangeType);
      return true;
    }
    else
    {
      ZendaTro.Util.Debug.Log("Insufficient funds!!!");
      return false;
    }
  }

  /// <summary>
  /// Free game-energy refill using the "EnergyRefill" store entry, with no currency check.
  /// </summary>
  public static void LevelRefillEnergy(ApiParams apiParams, GameStateData gameState)
  {
    Energy.ProvisionEnergy(apiParams, gameState, EnergyType.GameEnergy, "EnergyRefill");
  }

  /// <summary>
  /// Returns the first bonus in the ActiveBonuses order that exists in the Bonuses table and still
  /// has redemptions left, or null. A MaxRedemptions of 0 or less means unlimited. Example:
  /// MaxRedemptions 3 with 2 redemptions returns the bonus; with 3 it is skipped.
  /// </summary>
  public static PurchaseBonus GetActivePurchaseBonus(ITuningData tuning, PurchaseHistoryData purchaseHistoryData)
  {
    PricesData prices = tuning.prices;
    PurchaseBonus activeBonus = null;
    foreach (string bonusKey in prices.PurchaseBonuses.ActiveBonuses)
    {
      if (prices.PurchaseBonuses.Bonuses.ContainsKey(bonusKey))
      {
        activeBonus = prices.PurchaseBonuses.Bonuses[bonusKey];
        // The bonus key is written into the tuning entry's Name, which PurchaseCurrency uses to
        // key the redemption count.
        activeBonus.Name = bonusKey;
        if (purchaseHistoryData.purchaseBonusesRedeemed.ContainsKey(bonusKey))
        {
          int redemptions = (int)purchaseHistoryData.purchaseBonusesRedeemed[bonusKey];
          if (activeBonus.MaxRedemptions > 0 && redemptions == activeBonus.MaxRedemptions)
          {
            activeBonus = null;
            continue;
          }
          else
          {
            return activeBonus;
          }
        }
        else
        {
          return activeBonus;
        }
      }
    }
    // Reaching this line means every listed key was missing or exhausted; in both cases
    // activeBonus is null.
    return activeBonus;
  }

  /// <summary>
  /// A class, so changes WriteMatchResults makes to opponentRecord are seen by the caller too; the
  /// record starts as a new SeasonRecord.
  /// </summary>
  public class WriteMatchResultsParams : IParams
  {
    public MatchResult matchResult;
    public int goals;
    public int opponentGoals;
    public SeasonRecord opponentRecord = new SeasonRecord();
  }

  /// <summary>
  /// A struct, so it is passed by ref to UpdateDailyTrophy to let that call fill its fields.
  /// </summary>
  public struct WriteMatchResultsOutParams : IParams
  {
    public GeneralReward PostMatchRewards;
    public SeasonRecord OpponentRecord;
    public List<GeneralReward> LadderRewards;
    public int TournamentPoints;
  }

  /// <summary>
  /// Records a finished match against the MatchInputData stored by CreateMatchInput. It updates
  /// team and opponent records, the recent streak, the rolling matchmaking history and achievement
  /// stats. It grants ladder and post-match rewards, updates daily-trophy, cup or tournament state
  /// by game type, recomputes achievements, clears the match input and saves the result. A missing
  /// match input throws.
  /// </summary>
  public static WriteMatchResultsOutParams WriteMatchResults(ApiParams apiParams, GameStateData gameState,
    WriteMatchResultsParams inParams)
  {
    var outParams = new WriteMatchResultsOutParams();
    MatchInputData matchInput = gameState.matchInputData;

    // A tutorial match returns an empty ladder-reward list and changes nothing; the stored match
    // input is not cleared on this path.
    if (matchInput != null && matchInput.gameType == GameType.INITIAL_TUTORIAL_GAME)
    {
      //No point awarding a tutorial game?
      outParams.LadderRewards = new List<GeneralReward>();
      return outParams;
    }

    if (matchInput != null)
    {
      // This is returned to the client and needs some stuff in MatchInput to keep working
      var matchResult = new MatchResultData(matchInput, inParams.matchResult);

      TeamData team = gameState.GetDocument<TeamData>(apiParams);
      // Team record update. Example: a 3-1 win adds one win, 3 goals scored and 1 conceded.
      team.record[inParams.matchResult]++;
      team.record.GoalsScored += inParams.goals;
      team.record.GoalsConceded += inParams.opponentGoals;

      // The opponent gets the reversed result and the mirrored goals: for that 3-1 win, 1 scored
      // and 3 conceded.
      inParams.opponentRecord[inParams.matchResult.Reverse()]++;
      inParams.opponentRecord.GoalsScored += inParams.opponentGoals;
      inParams.opponentRecord.GoalsConceded += inParams.goals;

      team.recentRecord[inParams.matchResult]++;
      // A result that equals its own reverse clears both the Win and Loss counters; any other
      // result clears Draw and the opposite result. Example: wins, wins, then a loss leave Loss=1,
      // Win=0, Draw=0, so recentRecord holds only the current streak.
      if (inParams.matchResult == inParams.matchResult.Reverse())
      {
        team.recentRecord[MatchResult.Win] = 0;
        team.recentRecord[MatchResult.Loss] = 0;
      }
      else
      {
        team.recentRecord[MatchResult.Draw] = 0;
        team.recentRecord[inParams.matchResult.Reverse()] = 0;
      }

      team.matchmakingRecord.Add(inParams.matchResult);
      // The history is a rolling window: with a limit of 10, the 11th result drops the oldest one
      // at index 0.
      while (team.matchmakingRecord.Count > apiParams.tuning.tournament.MatchHistoryNumGames)
      {
        team.matchmakingRecord.RemoveAt(0);
      }
      
      //Record our stats
      var stats = gameState.GetDocument<AchievementStatTracker>(apiParams);
      // Stats are keyed by "Record", the game type and the difficulty string, so each difficulty
      // has its own counters.
      var category = new string[]{"Record", matchInput.gameType.ToString(), matchInput.Difficulty};
      UpdateStats(stats, category, inParams);
      
      //give player card
      outParams.LadderRewards = new List<GeneralReward>();
      // Ladder rewards use GamesPlayed after this match has been counted above.
      LadderRewardState.RewardsByNumOfPlayedGames(gameState, apiParams, team.record.GamesPlayed, outParams.LadderRewards);
      
      // Rewards are applied as they are generated; the counter is increased even when the reward
      // class yields null.
      outParams.PostMatchRewards = GeneratePostMatchGeneralRewards(apiParams, gameState, inParams.matchResult, matchInput.rewardClass);
      team.numPostMatchRewardsGranted++;

      // Receive tournament points
      if(matchInput.gameType == GameType.DAILY_TROPHY)
      {
        var dtState = gameState.GetDocument<DailyTrophyState>(apiParams);
        // By ref lets the daily-trophy update write into the same out params that are returned.
        dtState.UpdateDailyTrophy(inParams, ref outParams, gameState, apiParams);
      }
      else if(matchInput.gameType == GameType.CUP_MODE)
      {
        var cupState = gameState.GetDocument<CupModeState>(apiParams);
        outParams.OpponentRecord = cupState.UpdateCupModeProgress(inParams, matchInput);
      }
      else if(matchInput.gameType == GameType.TOURNAMENT)
      {
        // Update tournament state data after a match is finished
        var tournaments = gameState.GetDocument<TournamentStates>(apiParams);
        // The indexer needs the tournament id stored on the match input; it must still be in
        // tournamentStates.
        var tournamentState = tournaments[matchInput.TournamentID];

        //Update stats here as well
        UpdateStats(tournamentState.StatTracker, new string[]{"Record"}, inParams);
        
        // This class is never saved, it just gives us a location to record our update results.
        AchievementStatTracker computed = new AchievementStatTracker();
        // This tracker holds only this match's stats, so PostMatchUpdate and GetPointsForResult
        // see the match's own changes while StatTracker keeps the running total.
        UpdateStats(computed, new string[]{"Record"}, inParams);

        List<GeneralReward> ladderRewards = tournamentState.PostMatchUpdate(apiParams, gameState, computed, inParams.matchResult);
        outParams.LadderRewards.AddRange(ladderRewards);

        outParams.TournamentPoints = tournamentState.GetPointsForResult(apiParams, computed, inParams.matchResult);
        // The leaderboard data rides on matchResult, which is saved below as a document.
        matchResult.LeaderboardData = new LeaderboardMatchData
        {
          LeaderboardID = tournamentState.UID,
          Points = tournamentState.Points,
        };
        // The tournament path returns the opponent record updated above; the cup path gets its
        // record from UpdateCupModeProgress.
        outParams.OpponentRecord = inParams.opponentRecord;
      }
      
      // Achievements are recomputed once, after every stat change for this match.
      UpdateAchievementState(apiParams, gameState);
      // Clearing the input means a second WriteMatchResults without a new CreateMatchInput throws
      // below.
      gameState.matchInputData = null;
      // Save data for later use, mostly for anthology viewing.
      gameState.SetDocument(apiParams, matchResult);
      
      var optimistic = gameState.GetDocument<OptimisticRewardState>(apiParams);
      optimistic.togglePostGameReward(apiParams, gameState);
    }
    else
    {
      // A plain Exception is thrown here, unlike the InvalidTransformationException used by the
      // other checks.
      throw new Exception("Missing MatchInput in GameState.  Did you call CreateMatchInput?");
    }
    
    string AnalyticsInstanceJson = string.Empty;
    // package this raw so the analytics data layer can decide
    // how or where to unpacakage it.
    AnalyticsInstanceJson = JsonConvert.SerializeObject(outParams);
    // The whole out params value is serialized to JSON as one string and attached to the rewards
    // event.
    Analytics.AddEventDataString("RewardsData", AnalyticsInstanceJson);
    Analytics.SendEventWithDefaults("economy.source.rewards");
    
    return outParams;
  }
  
  /// <summary>
  /// Adds one match to a tracker under the given category. Example: a 2-0 win adds 1 to GP, 1 to
  /// the stat for the result, 2 to GF and 0 to GA.
  /// </summary>
  private static void UpdateStats(AchievementStatTracker tracker, string[] category, WriteMatchResultsParams inParams)
  {
    tracker.IncrementStat(1, AchievementStat.GP, category);
    tracker.IncrementStat(1, inParams.matchResult.ToAchievementStat(), category);
    tracker.IncrementStat(inParams.goals, AchievementStat.GF, category);
    tracker.IncrementStat(inParams.opponentGoals, AchievementStat.GA, category);
  }
  
  /// <summary>
  /// Details of the latest mismatch: the key and the client and server values as text.
  /// </summary>
  public class CompareError
  {
    public static string Key = "CompareError";
    public string BadKey;
    public string client;
    public string server;
  }
  
  /// <summary>
  /// OptOut serializes every public instance member not marked JsonIgnore, so result,
  /// PrivateTeamCode and failDescription go out, while the static Key fields, comparePath and error
  /// do not.
  /// </summary>
  [JsonObject(MemberSerialization.OptOut)]
  public class CompareResult
  {
    public static string Key = "CompareResult";

    public enum Result 
    {
      /// <summary>
      /// Equal is the default; any logged error sets Error and nothing here sets it back.
      /// </summary>
      Equal = 0,
      Error = 1,
    }

    /// <summary>
    /// Keys pushed while descending into nested objects; the top of the stack is the innermost key.
    /// </summary>
    [JsonIgnore]
    public Stack<string> comparePath = new Stack<string>();

    /// <summary>
    /// A Stack enumerates newest first, so Reverse gives outermost-first order. Example: pushing
    /// "user" then "currency" and logging "balance" gives "user.currency.balance".
    /// </summary>
    private string MakeFullPath(string key)
    {
      var keysList = comparePath.Reverse().ToList();
      keysList.Add(key);
      var fullKey = String.Join(".", keysList.ToArray());
      return fullKey;
    }

    /// <summary>
    /// Overwritten by each LogError call, so only the latest mismatch is kept.
    /// </summary>
    [JsonIgnore]
    private CompareError error;

    public Result result;
    public string PrivateTeamCode;

    public string failDescription;

    /// <summary>
    /// Records the mismatch, appends a "Compare Failure" line with the full path, prints it, and
    /// marks the result as Error. Null tokens are written as "null".
    /// </summary>
    private void LogError(string key, JToken clientToken, JToken serverToken)
    {
      error = new CompareError();
      error.BadKey = key;
      error.client = clientToken == null ? "null" : clientToken.ToString();
      error.server = serverToken == null ? "null" : serverToken.ToString();
      var err = String.Format("Compare Failure: {0}", MakeFullPath(key));
      failDescription += err + "\n";
      Console.WriteLine(err);
      result = TransformApi.CompareResult.Result.Error;
    }

    /// <summary>
    /// Adds the client and server values after the common failure line; both lines go to
    /// failDescription and the console.
    /// </summary>
    public void LogValueError(string key, JToken clientToken, JToken serverToken)
    {
      var fullKey = MakeFullPath(key);
      LogError(key, clientToken, serverToken);
      var err = String.Format("\tKey Mismatch:\n\tclient: {0}={1}\n\tserver: {2}={3}", 
                              fullKey, 
                              clientToken == null ? "null" : clientToken.ToString(), 
                              fullKey, serverToken == null ? "null" : serverToken.ToString());
      failDescription += err + "\n";
      Console.WriteLine(err);
    }

    /// <summary>
    /// Reports differing array lengths; Count is read on both arrays, so both must be non-null
    /// here.
    /// </summary>
    public void LogArrayLengthError(string key, JArray clientToken, JArray serverToken)
    {     
      var fullKey = MakeFullPath(key);
      LogError(key, clientToken, serverToken);
      var err = String.Format("\tKey Mismatch (Key={0}):\n\tclient: Array Length={1}\n\tserver: Array Length={2}",
                              fullKey, 
                              clientToken.Count, 
                              serverToken.Count);
      failDescription += err + "\n";
      Console.WriteLine(err);
    }

    /// <summary>
    /// Reports differing token types; Type is read on both tokens, so both must be non-null here.
    /// </summary>
    public void LogTokenTypeError(string key, JToken clientToken, JToken serverToken)
    {
      var fullKey = MakeFullPath(key);
      LogError(key, clientToken, serverToken);
      var err = String.Format("\tKey Mismatch (Key={0}):\n\tclient: Type={1}\n\tserver: Type=\n{2}",
                              fullKey, 
                              clientToken.Type.ToString(), 
                              serverToken.Type.ToString());
      failDescription += err + "\n";
      Console.WriteLine(err);
    }

    /// <summary>
    /// The server side is logged as a JValue holding the text "null", so error.server reads the
    /// same as for a null token. The second line shows the bare key, while the first line from
    /// LogError shows the full path.
    /// </summary>
    public void LogMissingKeyError(string key, JToken clientToken)
    {
      LogError(key, clientToken, new JValue("null"));                             
      var err = String.Format("\tMissing Key: {0}", key.ToString());
      failDescription += err + "\n";
      Console.WriteLine(err);
    }
  }
}
}
