/*
 * Adapts one tournament's saved state and tuning data into values a view can show, and runs the
 * client side of entering, refreshing, completing and ranking a tournament. Most getters look the
 * tournament up by Id, first in the entered states and otherwise in the tuning catalog.
 * Leaderboard data arrives asynchronously through SkyApiSports coroutines and is cached in
 * _leaderboard. That cache drives Place, MyLeaderboard and the locally computed reward tier.
 * Completion chains a server transaction, a server tier lookup and a finalize transform, and the
 * nested rewards model groups a tier's rewards into sorted display items.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using dortelor.tech;

using I2.Loc;
using LocalizationManager = I2.Loc.LocalizationManager;

using Newtonsoft.Json.Linq;

using ZendaTro;

using UnityEngine;

using dalnevex.soccer;

/// <summary>
/// Provides presentation appropriate data to the view
/// </summary>
public class TournamentMainModel : IModel, ITournament { 
  #region Members

  /// <summary>
  /// Used both to apply local transforms (enter, finalize) and to send the current transaction to
  /// the server in Complete.
  /// </summary>
  private GameStateManager transformEngine;
  /// <summary>
  /// Shared with the other models built in the same refresh; an entry for Id is what marks the
  /// tournament as entered throughout this class.
  /// </summary>
  private ZendaTro.TournamentStates tournamentStates;
  private ZendaTro.TournamentTuningData tournamentTuningData;
  private string teamId;
  private string teamName;

  /// <summary>
  /// Throttle state for UpdateLeaderboard: the time of the last request and whether one is still in
  /// flight.
  /// </summary>
  private DateTime lastLeaderboardRequest;
  private bool pendingLeaderboardRequest;

  private LeaderboardModel _leaderboard;
  // NOTE: Do not trust the server for fallback client logic
  // Read the server reward tier key ONLY if it's available - otherwise, fallback to local calculation
  private string _serverRewardTierKey;

  /// <summary>
  /// Translates the entered tournament's time-based state into the display state used by Refresh; a
  /// value missing from this table makes the lookup in Refresh throw.
  /// </summary>
  private Dictionary<ActiveTournamentState, TournamentCompletionState> ActiveTournamentState_to_TournamentCompletionState = new Dictionary<ActiveTournamentState, TournamentCompletionState>() {
    { ActiveTournamentState.NotStarted, TournamentCompletionState.NotStarted_Available },
    { ActiveTournamentState.Started, TournamentCompletionState.InProgress },
    { ActiveTournamentState.Finalizing, TournamentCompletionState.Finalizing },
    { ActiveTournamentState.Completed, TournamentCompletionState.Finished }
  };
  #endregion

  #region Constructor
  /// <summary>
  /// Only stores its arguments; title, trophy, type, points, state and time left are filled in
  /// afterwards by the manager and by Refresh.
  /// </summary>
  public TournamentMainModel(string teamId, string name, GameStateManager transformEngine, 
                              string Id, ZendaTro.TournamentStates tournamentStates, ZendaTro.TournamentTuningData tournamentTuningData) { 

    this.teamId = teamId;
    this.teamName = name;
    this.transformEngine = transformEngine;
    this.Id = Id;
    this.tournamentStates = tournamentStates;
    this.tournamentTuningData = tournamentTuningData;
  }  
  #endregion

  #region ITournament implementation

  public string Id { get; set; }
  public string Title { get; set; }
  public string TrophyModelName { get; set; }
  /// <summary>
  /// Derived from the cached leaderboard row, and 0 until a leaderboard has been loaded; the setter
  /// discards assignments.
  /// </summary>
  public int Place { 
    get {
      return MyLeaderboard == null ? 0 : MyLeaderboard.Rank;
    }
    set {}
  }
  public int Matches { get; set; }
  public int MatchesLeft { get; set; }
  public TimeSpan TimeLeft { get; set; }
  public TournamentCompletionState State { get; set; }
  public ILeaderboardItemModel MyLeaderboard { 
    get {
      // Picks the player's own row from the near-me slice using the index the leaderboard model
      // reports; null while no leaderboard is cached.
      ILeaderboardItemModel myLeaderboard = Leaderboard == null ? null : Leaderboard.NearMeRows[Leaderboard.MyIndexInNearMe];
      return myLeaderboard;
    }
    set {}
  }
  public TournamentType Type { get; set; }

  public ILeaderboardModel Leaderboard {
    get {
      return _leaderboard;
    }
  }

  /// <summary>
  /// Completion path when no request is made: waits a fixed second, then yields each frame until
  /// some leaderboard exists, so a caller arriving during a pending first request is notified only
  /// once that request lands.
  /// </summary>
  private IEnumerator OnUpdateLeaderboardCallback(Action onComplete) {
    yield return new WaitForSeconds(1.0f);

    while(_leaderboard == null) {
      yield return null;
    }

    if(onComplete != null) {
      onComplete();
    }
  }

  /// <summary>
  /// Requests a fresh leaderboard when none is cached, when forced, or when the last request is
  /// older than the tuned interval and none is pending; otherwise it only schedules the delayed
  /// callback. Does nothing, and never calls onComplete, if the tournament hasn't been entered.
  /// </summary>
  public void UpdateLeaderboard(Action onComplete, bool forceRefresh) {
    if(tournamentStates.ContainsKey(Id) == true) {
      bool refresh = _leaderboard == null;

      // Example: with LeaderboardUpdateMaxFrequencySeconds at 30 the limit is 30000 ms, so a call
      // 45 s after the last request refreshes, while one 10 s after reuses the cached model.
      if(pendingLeaderboardRequest == false && refresh == false && DateTime.UtcNow - lastLeaderboardRequest > TimeSpan.FromMilliseconds(tournamentTuningData.LeaderboardUpdateMaxFrequencySeconds * 1000)) { 
        refresh = true;
      }

      if(forceRefresh == true || refresh == true) {
        // Set before the coroutine starts so overlapping calls don't also qualify for a time-based
        // refresh; forceRefresh still bypasses this.
        pendingLeaderboardRequest = true;
        lastLeaderboardRequest = DateTime.UtcNow;

        TournamentState ts = tournamentStates[Id];
        CoroutineManager.StartCoroutine(SkyApiSports.GetTournamentLeaderboard(teamId, ts.UID, (int error, LeaderboardRankMap rankMap) => {
            // Cleared on every response; on an error the old leaderboard stays and onComplete
            // isn't called.
            pendingLeaderboardRequest = false;

            if(error == 0) {
              // The player's own row is built from local state (points and stat tracker) and
              // passed to the leaderboard model alongside the server's rank map.
              LeaderboardRowData playerRowData = new LeaderboardRowData();
              playerRowData._id = teamId;
              playerRowData.name = teamName;
              playerRowData.score = ts.Points;
              playerRowData.tracker = ts.StatTracker;

              _leaderboard = new LeaderboardModel(rankMap, ts.UID, playerRowData);

              if(onComplete != null) {
                onComplete();
              }
            }
          }
        ));
      } else {
        CoroutineManager.StartCoroutine(OnUpdateLeaderboardCallback(onComplete));
      }
    }
  }

  /// <summary>
  /// Asks the server which reward tier the player placed in and caches it in _serverRewardTierKey,
  /// reporting 0 on success and non-zero otherwise. Nothing is requested, and onComplete isn't
  /// called, when the tournament hasn't been entered.
  /// </summary>
  public void GetRewardTierKeyFromServer(Action<int> onComplete) {
    if(tournamentStates.ContainsKey(Id) == true) {
      TournamentState ts = tournamentStates[Id];
      CoroutineManager.StartCoroutine(SkyApiSports.GetRewardTier(teamId, ts.UID, (int server_error, JObject response) => {
          int error = server_error;
          if(error == 0) {
            // Cleared on any successful response so an earlier tier can't survive a denied or
            // empty answer; RewardTierKey then falls back to local placement. A non-zero server
            // error leaves the previous key in place.
            _serverRewardTierKey = string.Empty;
            // NOTE: If server_error is 0, 'Available' should exist
            // However, if 'Available' is false, request denied (Ex: PlacesUpdated happened while retrieving data already)
            bool available = response.get<bool>("Available", false);

            if(available == true) {
              _serverRewardTierKey = response.get<string>("Tier", string.Empty);

              // If null or empty assume placing wasn't found - return an error
              if(string.IsNullOrEmpty(_serverRewardTierKey) == true) {
                // Reported as an error so Complete doesn't finalize without a tier.
                error = 1;
              }
            } else {
              error = 1;
            }
          }

          if(onComplete != null) {
            onComplete(error);
          }
        }
      ));
    }
  }

  /// <summary>
  /// Prefers the server's tier key. Otherwise it scans the place-reward tiers of the entered
  /// snapshot, or the tuning snapshot if not entered, and returns the first tier whose bounds
  /// contain Place. It returns empty when none match. When tiers overlap, the first match in the
  /// dictionary's enumeration order wins.
  /// </summary>
  public string RewardTierKey { 
    get {
      // NOTE: First, try to fetch the server's RewardTierKey if possible
      if(string.IsNullOrEmpty(_serverRewardTierKey) == false) {
        return _serverRewardTierKey;
      }

      string playersRewardTierKey = string.Empty;

      Dictionary<string, LadderReward> ladderRewards = null;

      if(tournamentStates.ContainsKey(Id) == true) {
        ladderRewards = tournamentStates[Id].TournamentSnapshotData.PlaceRewards;
      } else if(tournamentTuningData.TournamentDict.ContainsKey(Id) == true) {
        ladderRewards = tournamentTuningData.TournamentDict[Id].Snapshot.PlaceRewards;
      }

      if(ladderRewards != null) {
        foreach(string tierKey in ladderRewards.Keys) {
          int min, max;
          // Parses the tier key into its bounds and shape; only the three shapes below can match,
          // and any other type is skipped.
          TournamentTierType tournamentTierType = TournamentUtil.GetRewardTierNumbers(tierKey, out min, out max);
          
          bool inTier = false;

          switch(tournamentTierType) {
            case TournamentTierType.Single: {
                inTier = min == Place;
              }
              break;

            case TournamentTierType.Range_MinMax: {
                // Example: Place 7 with min 4 and max 10 is in the tier, while Place 11 is not.
                // With no leaderboard, Place is 0.
                inTier = Place >= min && Place <= max;
              }
              break;

            case TournamentTierType.Range_Min: {
                inTier = Place >= min;
              }
              break;

            default: {
              }
              break;
          }

          if(inTier == true) {
            playersRewardTierKey = tierKey;
            break;
          }
        }
      }

      return playersRewardTierKey; 
    }
    set {}
  }

  /// <summary>
  /// Builds display reward models either for the player's current tier only or for every tier, each
  /// model capped at maxTierRewards items. Requires Id in the entered states or the tuning catalog,
  /// and a player tier key that exists in that snapshot's rewards.
  /// </summary>
  public List<ITournamentRewards> GetRewardTierRewards(bool playerTier, int maxTierRewards = int.MaxValue) {
    hhDictionary<string, LadderReward> tierRewards = new hhDictionary<string, LadderReward>();

    Dictionary<string, LadderReward> ladderRewards = tournamentStates.ContainsKey(Id) == true ? tournamentStates[Id].TournamentSnapshotData.PlaceRewards : tournamentTuningData.TournamentDict[Id].Snapshot.PlaceRewards;
    Debug.Assert(ladderRewards != null, "Cannot get reward tier for '" + Id + "' because it doesn't exist!");

    if (playerTier == true) {
      // May be the server's key, so it has to be a key of the snapshot read here or the dictionary
      // indexer throws; an empty key yields an empty list.
      string playerTierKey = RewardTierKey;

      if (string.IsNullOrEmpty(playerTierKey) == false)
      {
        tierRewards.Add(playerTierKey, ladderRewards[playerTierKey]);
      }
    } else {
      foreach(string tierKey in ladderRewards.Keys) {
        tierRewards.Add(tierKey, ladderRewards[tierKey]);
      }
    }

    List<ITournamentRewards> tierList = new List<ITournamentRewards>();

    foreach(string tierKey in tierRewards.Keys) {
      TournamentRewardsMainModel tierRewardsModel = new TournamentRewardsMainModel();

      int minIndex;
      int maxIndex;
      // Only the lower bound is kept, as MinTier.
      TournamentUtil.GetRewardTierNumbers(tierKey, out minIndex, out maxIndex);

      // Set before any Add, since Add refuses items once Count reaches Capacity; the default of
      // int.MaxValue leaves the model unlimited.
      tierRewardsModel.Capacity = maxTierRewards;
      tierRewardsModel.RewardTierKey = tierKey;
      tierRewardsModel.MinTier = minIndex;

      LadderReward ladderReward = tierRewards[tierKey];

      //AWARD CURRENCY
      if(ladderReward.Currency != null) {
        // Standard Currency
        if(ladderReward.Currency.ContainsKey(CurrencyType.Standard) == true && ladderReward.Currency[CurrencyType.Standard] > 0) {
          // Each positive currency amount becomes its own item; zero or missing amounts are
          // skipped.
          tierRewardsModel.Add(standardCurrency: ladderReward.Currency[CurrencyType.Standard]);
        }

        // Premium Currency
        if(ladderReward.Currency.ContainsKey(CurrencyType.Premium) == true && ladderReward.Currency[CurrencyType.Premium] > 0) {
          tierRewardsModel.Add(premiumCurrency: ladderReward.Currency[CurrencyType.Premium]);
        }
      }

      //AWARD CARDS
      if(ladderReward.Cards != null) {
        foreach(LadderRewardCard cardAward in ladderReward.Cards) {
          if(cardAward.ById != null) {
            // Repeated card ids and ranks are merged by Add into one item with a count, so two
            // awards of the same card show as one entry with 2.
            tierRewardsModel.Add(templateId: cardAward.ById.Id);
          }

          if(cardAward.Random != null) {
            // Only the key of the first entry in the random card's rank collection is used.
            tierRewardsModel.Add(randomPlayerRank: System.Linq.Enumerable.First(cardAward.Random.Rank).Key);
          }
        }
      }

      // we want to make sure the order of these displayed ones is failsafe
      // Currently people seem to rely on coins appearing before gems and whatnot
      tierRewardsModel.Sort();

      tierList.Add(tierRewardsModel);
    }
    return tierList;
  }  

  public int TotalPoints { get; set; }
  
  /// <summary>
  /// Null when the tournament isn't in the tuning catalog; the infographic key it names has to
  /// exist in InfographicDict.
  /// </summary>
  public TournamentInfographic Infographic {
    get {
      TournamentInfographic infographic = null;

      if(tournamentTuningData.TournamentDict.ContainsKey(Id) == true) {
        string infoKey = tournamentTuningData.TournamentDict[Id].InfographicKey;
        TutorialDialogData defaultInfo = tournamentTuningData.InfographicDict[infoKey];
        infographic = new TournamentInfographic(defaultInfo);
      }

      return infographic;
    }
    set {}
  }

  /// <summary>
  /// Always returns both a primary and a secondary color, using TournamentUtil's debug colors when
  /// the tuning catalog has no entry for Id.
  /// </summary>
  public hhDictionary<TournamentTrophyColorType, ZendaTro.ColorData> Colors {
    get {
      hhDictionary<TournamentTrophyColorType, ColorData> colors = new hhDictionary<TournamentTrophyColorType, ColorData>();

      ColorData primaryColor = null;
      ColorData secondaryColor = null;

      if(tournamentTuningData.TournamentDict.ContainsKey(Id) == true) {
        primaryColor = new ColorData(tournamentTuningData.TournamentDict[Id].Snapshot.TrophyData.PrimaryColor);
        secondaryColor = new ColorData(tournamentTuningData.TournamentDict[Id].Snapshot.TrophyData.SecondaryColor);
      } else {
        primaryColor = TournamentUtil.GetPrimaryColorDebug();
        secondaryColor = TournamentUtil.GetSecondaryColorDebug();
      }

      colors.Add(TournamentTrophyColorType.Primary, primaryColor);
      colors.Add(TournamentTrophyColorType.Secondary, secondaryColor);

      return colors; 
    }
    set {}
  }

  /// <summary>
  /// Resolves the tuning banner key through BannerDict; empty when the tournament isn't in the
  /// tuning catalog.
  /// </summary>
  public string BannerName { 
    get { 
      string bannerKey = string.Empty;
      
      if(tournamentTuningData.TournamentDict.ContainsKey(Id) == true) {
        string key = tournamentTuningData.TournamentDict[Id].BannerKey;
        bannerKey = tournamentTuningData.BannerDict[key];
      }

      return bannerKey;
    }
    set {}
  }

  /// <summary>
  /// Maps match results to points through a named point map, taken from the entered snapshot or
  /// else the tuning snapshot; empty when neither names one.
  /// </summary>
  public hhDictionary<MatchResult, int> PointMap {
    get {
      hhDictionary<MatchResult, int> pointMap = new hhDictionary<MatchResult, int>();

      string pointMapKey = string.Empty;

      if(tournamentStates.ContainsKey(Id) == true) {
        pointMapKey = tournamentStates[Id].TournamentSnapshotData.PointMap;
      } else if(tournamentTuningData.TournamentDict.ContainsKey(Id) == true) {
        pointMapKey = tournamentTuningData.TournamentDict[Id].Snapshot.PointMap;
      }

      if(string.IsNullOrEmpty(pointMapKey) == false) {
        TournamentPointMap tournamentPointMap = tournamentTuningData.PointMapDict[pointMapKey];
        // Covers the MatchResult values 0, 1 and 2, looking each up by its enum name, so the point
        // map needs an entry under each of those names.
        for(int i = 0, count = 3; i < count; ++i) {
          MatchResult matchResult = (MatchResult)i;
          pointMap.Add(matchResult, tournamentPointMap.Map[matchResult.ToString()]);
        }
      }

      return pointMap;
    }
    set {}
  }

  /// <summary>
  /// Enters a tournament that hasn't been entered. It builds a tournament UID from Id, its tuning
  /// data and the current server time, and applies the EnterTournament transform only if a UID was
  /// produced. Returns false if already entered or if no UID results; requires Id in the tuning
  /// catalog.
  /// </summary>
  public bool Start() {
    Debug.Assert(!tournamentStates.ContainsKey(Id), "Cannot start tournament '" + Id + "' because it's already started!");

    bool success = false;

    if(!tournamentStates.ContainsKey(Id)) {
      TournamentData data = tournamentTuningData.TournamentDict[Id];
      ZendaTro.TransformApi.EnterTournamentParams api_params = new ZendaTro.TransformApi.EnterTournamentParams {
        TournamentName = Id,
        StartTime = new SportsTimeTicks(ServerTime.UtcNow)
      };

      // The UID is derived from the same start time sent in the parameters, so both describe one
      // entry.
      api_params.TournamentUID = TournamentStartData.CreateTournamentUID(Id, data, api_params.StartTime.DateTime);
      success = !string.IsNullOrEmpty(api_params.TournamentUID);

      if(success) {
        transformEngine.DoTransform(ZendaTro.TransformApi.EnterTournament, api_params);
      } else {
        Debug.LogWarning(string.Format("Could not enter tournament '{0}'!", string.IsNullOrEmpty(Id) ? string.Empty : Id));
      }
    }

    return success;
  }

  /// <summary>
  /// Finishes an entered tournament in three asynchronous steps: send the current transaction,
  /// fetch the server's reward tier, then apply FinalizeTournament locally with that tier and
  /// return its reward. A failed step gives onComplete its non-zero error with a null reward. A
  /// reply with valid false gives error 0 with a null reward. Nothing is called if the tournament
  /// isn't entered.
  /// </summary>
  public void Complete(Action<int, GeneralReward> onComplete) {
    Debug.Assert(tournamentStates.ContainsKey(Id) == true, "Cannot stop tournament '" + Id + "' because it hasn't been started!");

    GeneralReward reward = null;

    if(tournamentStates.ContainsKey(Id) == true) {
      transformEngine.SendCurrentTransactionToServer("TournamentComplete", (int server_error, bool valid, string transaction_id) => {
        if(server_error == 0 && valid == true) {
          GetRewardTierKeyFromServer((int error) => {
            if(error == 0) {
              // Finalizes with the server's tier key rather than the locally computed one.
              TransformApi.FinalizeTournamentParams api_params = new TransformApi.FinalizeTournamentParams() {
                TournamentName = Id,
                TournamentUID = tournamentStates[Id].UID,
                PlaceRewardKey = _serverRewardTierKey
              };
              TransformApi.FinalizeTournamentResult api_result = transformEngine.DoTransformWithResult(TransformApi.FinalizeTournament, api_params);
              reward = api_result.reward;
              if(reward != null) {
                String title = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_REWARD_TITLE", false);
                // Fills the [x] placeholder in the localized title with the tier bounds as
                // formatted by TournamentUtil.
                title = title.Replace ("[x]", TournamentUtil.GetFormattedRewardTierNumbers(_serverRewardTierKey));
                reward.Title = title;  
              }
            }

            onComplete(error, reward);
          }
          );
        } else {
          onComplete(server_error, null);
        }
      }
      );
    }
  }

  // A tournament runs on its schedule and ends through Complete; there is nothing to stop or
  // restart on the client, as in the other implementations.
  public void Stop() {
  }

  public void Restart() {
  }

  /// <summary>
  /// Recomputes TotalPoints, State and TimeLeft from the current schedule and the entered state. If
  /// Id is in neither the current nor the upcoming list, all three keep their old values.
  /// </summary>
  public void Refresh() {
    List<TournamentStartData> current;
    List<TournamentStartData> upcoming;

    TournamentUtil.GetTournaments(tournamentTuningData, tournamentStates, out current, out upcoming);

    int tournamentIndex = current.FindIndex(startData => startData.Name == Id);

    TournamentStartData tournamentStartData = null;
    bool startValid = true;

    // Current tournaments take precedence; a match found only among upcoming ones marks the
    // tournament as not yet joinable.
    if(tournamentIndex < 0) {
      tournamentIndex = upcoming.FindIndex(startData => startData.Name == Id);

      if(tournamentIndex >= 0) {
        tournamentStartData = upcoming[tournamentIndex];
        startValid = false;
      }
    } else {
      tournamentStartData = current[tournamentIndex];
    }

    if (tournamentStartData != null) {
      string key = tournamentStartData.Name;
      TournamentState tState = tournamentStates.ContainsKey(key) ? tournamentStates[key] : null;

      TotalPoints = tState == null ? 0 : tState.Points;
      // With no entered state, a current tournament can be joined and an upcoming one not yet;
      // any entered state overrides this below.
      State = startValid ? TournamentCompletionState.NotStarted_Available : TournamentCompletionState.NotStarted_Upcoming;

      if(tState != null) {
        // Evaluated against server time, the same clock Start uses for the entry time.
        ActiveTournamentState activeTournamentState = tState.GetActiveState(ServerTime.UtcNow);

        State = ActiveTournamentState_to_TournamentCompletionState[activeTournamentState];
      }

      switch(State) {
        case TournamentCompletionState.Finalizing: {
            // Finalizing is reachable only through the mapping above, so tState is set here;
            // TimeLeft is the time until the finalize moment.
            TimeLeft = tState.FinalizeSpanTicks.DateTime - ServerTime.UtcNow;
            break;
          }

        case TournamentCompletionState.Finished: {
            // A finished tournament shows its full duration rather than a remaining time.
            TimeLeft = tournamentStartData.Duration;
            break;
          }

        case TournamentCompletionState.InProgress: {
            TimeLeft = tournamentStartData.TimeRemaining;
            break;
          }

        case TournamentCompletionState.NotStarted_Available: {
            TimeLeft = tournamentStartData.TimeRemaining;
            break;
          }

        case TournamentCompletionState.NotStarted_Upcoming: {
            TimeLeft = tournamentStartData.TimeToStart;
            break;
          }

        default:
          break;
      }
    }
  }
  #endregion

  /// <summary>
  /// Display model for one reward tier: a list of items, each holding either a currency amount or
  /// counts of specific or random cards, filled through Add and ordered by Sort.
  /// </summary>
  private class TournamentRewardsMainModel : ITournamentRewards {
    private enum RewardType {
      None = -1,
      SpecificCard,
      RandomCard,
      CardPack,
      PremiumCurrency,
      StandardCurrency,
      Energy,
      Count
    }

    private class RewardsItem {
      public int PremiumCurrency;
      public int StandardCurrency;
      public hhDictionary<string, int> TemplateId;
      public hhDictionary<ItemRank, int> RandomPlayerRank;

      public RewardsItem() { }

      /// <summary>
      /// Classifies an item by its first non-empty field in the order premium, standard, random
      /// card, specific card; an empty item is None.
      /// </summary>
      public RewardType GetRewardType() {
        RewardType type = RewardType.None;

        if(PremiumCurrency > 0) {
          type = RewardType.PremiumCurrency;
        } else if(StandardCurrency > 0) {
          type = RewardType.StandardCurrency;
        } else if(RandomPlayerRank != null && RandomPlayerRank.Count > 0) {
          type = RewardType.RandomCard;
        } else if(TemplateId != null && TemplateId.Count > 0) {
          type = RewardType.SpecificCard;
        }

        return type;
      }
    }

    private List<RewardsItem> _items = new List<RewardsItem>();

    #region Constructor
    public TournamentRewardsMainModel() {}
    #endregion
    #region ITournamentRewards Implementation

    public int Count {
      get {
        return _items.Count;
      }
      set {}
    }

    public int Capacity { get; set; }

    public int MinTier { get; set; }

    public string RewardTierKey { get; set; }

    public int GetPremiumCurrency(int index) {
      return _items[index].PremiumCurrency;
    }

    public int GetStandardCurrency(int index) {
      return _items[index].StandardCurrency;
    }

    public hhDictionary<string, int> GetTemplateIdDict(int index) {
      return _items[index].TemplateId;
    }

    public hhDictionary<ItemRank, int> GetRandomPlayerRankDict(int index) {
      return _items[index].RandomPlayerRank;
    }

    /// <summary>
    /// Orders items by the numeric value of their RewardType, so specific cards come first and
    /// standard currency last, with None (-1) ahead of all. List.Sort isn't stable, so items of
    /// equal type may change order.
    /// </summary>
    public void Sort() {
      _items.Sort((RewardsItem r1, RewardsItem r2) => {
        // Reward type order is specific card, random card, card pack, premium currency, standard currency
        int r1Type = (int)r1.GetRewardType();
        int r2Type = (int)r2.GetRewardType();

        int retVal = 0;

        if(r1Type > r2Type) {
          retVal = 1;
        } else if(r1Type < r2Type) {
          retVal = -1;
        }

        return retVal;
      });
    }

    /// <summary>
    /// Adds one reward unless Count has reached Capacity, in which case it only asserts. A template
    /// id or random rank is merged into an existing item with the same key by incrementing its
    /// count; otherwise a new item is appended. A given template id takes precedence over the rank,
    /// and currency arguments are kept only when a new item is appended.
    /// </summary>
    public void Add(int premiumCurrency = 0, int standardCurrency = 0, string templateId = null,
                     ItemRank randomPlayerRank = ItemRank.None) {
      // Checked before merging, so even incrementing an existing card is refused once the list is
      // full.
      if(Count < Capacity) {
        RewardsItem newItem = new RewardsItem();
        newItem.PremiumCurrency = premiumCurrency;
        newItem.StandardCurrency = standardCurrency;
        newItem.RandomPlayerRank = null;
        newItem.TemplateId = null;

        bool validTemplateId = !string.IsNullOrEmpty(templateId);
        bool validRandomRank = randomPlayerRank != ItemRank.None;

        // Don't waste time running the check if there's no valid id or rank to use to compare
        if(validTemplateId == true || validRandomRank == true) {
          // Search for a matching ID to put in - otherwise, run out of the loop
          if(validTemplateId == true) {
            bool added = false;

            foreach(RewardsItem item in _items) {
              if(item.TemplateId != null && item.TemplateId.ContainsKey(templateId) == true) {
                added = true;
                item.TemplateId[templateId] += 1;
                break;
              }
            }

            if(!added) {
              newItem.TemplateId = new hhDictionary<string, int>();
              newItem.TemplateId.Add(templateId, 1);

              _items.Add(newItem);
            }
          } else if(validRandomRank == true) {
            bool added = false;

            foreach(RewardsItem item in _items) {
              if(item.RandomPlayerRank != null && item.RandomPlayerRank.ContainsKey(randomPlayerRank) == true) {
                added = true;
                item.RandomPlayerRank[randomPlayerRank] += 1;
                break;
              }
            }

            if(!added) {
              newItem.RandomPlayerRank = new hhDictionary<ItemRank, int>();
              newItem.RandomPlayerRank.Add(randomPlayerRank, 1);

              _items.Add(newItem);
            }
          }
        } else {
          // Currency-only rewards always go in as new items, so two equal coin awards stay two
          // entries.
          _items.Add(newItem);
        }
      } else {
        Debug.Assert(false, "Unable to add reward (p:" + premiumCurrency + ", s:" + standardCurrency + ", t:" + templateId + ", r:" + randomPlayerRank + ") because capacity is met!");
      }
    }
    #endregion
  }
}
