/*
 * Presents cup-mode data to the UI through a single, lazily created instance. It reads cup and
 * group tuning from the game state manager and the user's CupModeState document, merges them into
 * CupGroupData and CupData records, and sends start, restart, end and reward-claim requests
 * through transforms. Two session lists override the lock and won states that GetCupDataHelper
 * reports, so the UI can flag cups as newly unlocked or newly won. GetCupRewards fills these lists
 * on a first win, and the clear methods or a RebootEvent empty them. Most queries assert that the
 * manager is initialized and return empty or default results when the user has no cup state.
 */
using System;
using System.Collections.Generic;
using dalnevex.soccer;
using ZendaTro;
using ImageCombiner = dortelor.loaders.images.ImageCombiner;

/// <summary>
/// Reached only through Instance(), since the constructor is private.
/// </summary>
public class CupViewModel : ICupViewModel
{
    /// <summary>
    /// Created on the first call to Instance() and reused by every later call.
    /// </summary>
    private static CupViewModel _Instance;
    /// <summary>
    /// Keys of cups whose last missing prerequisite was a cup first won this session;
    /// GetCupDataHelper reports them as NewlyUnlocked until the list is cleared.
    /// </summary>
    private List<string> _newlyUnlockedCups;
    /// <summary>
    /// Keys of cups whose reward claim reported a first win; GetCupDataHelper reports them as
    /// NewlyWon until the list is cleared.
    /// </summary>
    private List<string> _newlyWonCups;
    /// <summary>
    /// Holds the handle returned when the constructor subscribes to RebootEvent.
    /// </summary>
    private List<EventManager.EventListenerHandle> _eventlisteners;

    private CupViewModel()
    {
        _newlyUnlockedCups = new List<string>();
        _newlyWonCups = new List<string>();
        _eventlisteners = new List<EventManager.EventListenerHandle>();
        // Because of this subscription, the session lists and the cached opponents are reset on
        // every reboot for as long as the instance exists.
        _eventlisteners.Add(EventManager.AddListener<RebootEvent>(OnReboot));
    }

    public static CupViewModel Instance()
    {
        if (_Instance == null)
        {
            _Instance = new CupViewModel();
        }

        return _Instance;
    }

    #region model

    /// <summary>
    /// Builds one entry per tuning group, skipping hidden groups unless includeHidden is true, and
    /// returns them ordered by ScrollerIndex.
    /// </summary>
    public CupGroupData[] GetCupGroups(bool includeHidden = false)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);

        var o = Manager<GameStateManager>.Instance;
        var groups = new List<CupGroupData>();
        foreach (string key in o.tuning.cupmode.Groups.Keys)
        {
            var group = o.tuning.cupmode.Groups[key];
            if(!group.Hidden || includeHidden)
            {
                CupGroupData cupGroup = new CupGroupData
                {
                    Data = group,
                    Key = key
                };
                groups.Add(cupGroup);
            }
        }

        //sort
        groups.Sort(delegate(CupGroupData g1, CupGroupData g2)
        {
            // Orders by ascending ScrollerIndex, so groups with indices 2, 0, 1 come out as 0, 1,
            // 2. Equal indices compare as 0, and List.Sort is not stable, so such groups keep no
            // fixed relative order.
            int result = 0;
            if(g1.Data.ScrollerIndex < g2.Data.ScrollerIndex)
                result = -1;
            else if(g1.Data.ScrollerIndex > g2.Data.ScrollerIndex)
                result = 1;
            return result;
        });

        return groups.ToArray();
    }

    /// <summary>
    /// Returns the group's cups in the order of its CupKeys, building each one through
    /// GetCupDataHelper with the group key already known.
    /// </summary>
    public CupData[] GetCupsForGroup(string groupKey)
    {
        Debug.Assert(!String.IsNullOrEmpty(groupKey));
        Debug.Assert(Manager<GameStateManager>.Initialized);
        var o = Manager<GameStateManager>.Instance;

        // Sized to the group's cup key count, so slot i holds the cup for CupKeys[i].
        CupData[] cupDataList = new CupData[o.tuning.cupmode.Groups[groupKey].CupKeys.Length];

        // Computed once and passed to every helper call, so the scan over all cups is not repeated
        // for each cup.
        var activeCupExists = GetDoesActiveCupExist();

        GameStateProxy proxy = o.GetGameStateProxy(TeamType.User);
        CupModeState cupState = proxy.GetDocument<CupModeState>();

        var cupKeys = o.tuning.cupmode.Groups[groupKey].CupKeys;
        for(int i = 0, count = cupKeys.Length; i < count; ++i)
        {
            var key = cupKeys[i];


            CupData cupData = GetCupDataHelper(key, activeCupExists, groupKey);
            cupDataList[i] = cupData;
        }

        return cupDataList;
    }

    /// <summary>
    /// Returns an empty string when the user has no cup state or the current cup is not active.
    /// </summary>
    public string GetCurrentCupKey()
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        GameStateProxy gameStateProxy = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
        CupModeState cupState = gameStateProxy.GetDocument<CupModeState>();

        string cupKey = string.Empty;
        if (cupState != null && cupState.GetIsCurrentCupActive())
        {
            cupKey = string.Copy(cupState.CupKey);
        }
        return cupKey;
    }

    /// <summary>
    /// A cup counts as unlocked when every key in its CupsWonKeys is won. An empty prerequisite
    /// list leaves the flag at its starting true value.
    /// </summary>
    private bool GetIsUnlocked(ZendaTro.CupModeTuningData.CupData cupData)
    {
        bool wonPrereqCupsBool = true;
        // first check to see if the player has won all the required cups
        foreach (string wonCupKey in cupData.CupPreReq.CupsWonKeys)
        {
            wonPrereqCupsBool &= GetIsCupWon(wonCupKey) != CupWonState.None;
        }
        return wonPrereqCupsBool;
    }


    /// <summary>
    /// Returns only None or Won; GetCupDataHelper applies NewlyWon later from the session list.
    /// </summary>
    private CupWonState GetIsCupWon(string cupKey)
    {
        GameStateProxy gameStateProxy = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
        CupModeState cupState = gameStateProxy.GetDocument<CupModeState>();

        CupWonState wonState = CupWonState.None;

        if (cupState != null && cupState.WonCups.Contains(cupKey))
        {
            wonState = CupWonState.Won;
        }

        return wonState;
    }

    /// <summary>
    /// Returns false when the user has no cup state.
    /// </summary>
    public bool GetIsCupActive(string cupKey)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        GameStateProxy gameStateProxy = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
        CupModeState cupState = gameStateProxy.GetDocument<CupModeState>();

        bool isCupActive = false;
        if (cupState != null)
        {
            isCupActive = cupState.GetIsCupActive(cupKey);
        }
        return isCupActive;
    }


    /// <summary>
    /// Builds match parameters for the next fixture, but only when cupKey is the active cup. For
    /// any other key, the default-constructed parameters are returned unchanged.
    /// </summary>
    public CupMatchInitParams GetCurrentCupMatchInitParams(string cupKey, bool assertOnInvalidOpponentData = true)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        GameStateManager owner = Manager<GameStateManager>.Instance;
        GameStateProxy gameStateProxy = owner.GetGameStateProxy(TeamType.User);
        CupModeState cupState = gameStateProxy.GetDocument<CupModeState>();

        CupMatchInitParams initParams = new CupMatchInitParams();
        if (cupState != null && cupState.GetIsCupActive(cupKey))
        {
            // Update CupMode to make sure all our opponent strengths are up to date
            CupModeSim.UpdateCupMode(owner.tuning, gameStateProxy, null);

            GameStateProxy proxy = owner.GetGameStateProxy(TeamType.User);
            // The user's rank is computed after the cup-mode update above, so it reflects the
            // refreshed opponent strengths.
            initParams.TeamRanks[TeamType.User] = cupState.GetUserRankInCurrentCup(owner.tuning, proxy);
            initParams.UserRecord.Add(cupState.UserRecord);

            CupModeTeam nextOpponent;
            TeamData nextOpponenTeamData;
            initParams.RewardClass = cupState.Cup.CupRewardClass;

            // Writes the opponent data and team id straight into initParams; nextOpponent comes
            // back null when no opponent is left.
            cupState.GetNextOpponent(out initParams.OpponentData, out initParams.OpponentTeamId, out nextOpponenTeamData, out nextOpponent);
            // Requires both the params check and a returned opponent. Callers that probe a
            // possibly finished cup pass false to skip the assertion but still get unfilled
            // opponent fields.
            bool isValid = initParams.GetIsValid() && nextOpponent != null;
            if (assertOnInvalidOpponentData)
            {
                Debug.Assert(isValid, "Couldn't generate next opponent. Cup is complete!");

            }
            if (isValid)
            {
                // The rank lookup takes a list of teams, and the first result is taken as the
                // opponent's rank, so a one-item list holding just the next opponent is passed.
                var updatedOpponents = new List<CupModeTeam>();
                updatedOpponents.Add(nextOpponent);
                initParams.OpponentDifficulty = nextOpponent.difficulty;
                initParams.TeamRanks[TeamType.Opponent] = cupState.GetOpponentRanksInCurrentCup(owner.tuning, proxy, updatedOpponents)[0];
            }
        }

        return initParams;
    }

    /// <summary>
    /// Builds standings from a fresh simulation of the current cup. With no active cup, Teams stays
    /// empty and UserIndex and UserTeam keep their defaults.
    /// </summary>
    public CupStandingsData GetCurrentCupStandings(string cupKey)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        GameStateManager owner = Manager<GameStateManager>.Instance;
        GameStateProxy gameStateProxy = owner.GetGameStateProxy(TeamType.User);
        CupModeState cupState = gameStateProxy.GetDocument<CupModeState>();

        CupStandingsData standings = new CupStandingsData();
        // Keyed by table position starting at 0, so the first entry of sortedTable becomes key 0.
        standings.Teams = new System.Collections.Generic.SortedList<int, TeamEntryData>();
        if (cupState != null && cupState.GetIsCurrentCupActive())
        {
            // Update CupMode to make sure all our opponent strengths are up to date
            SimUtil.SimState leagueSim = CupModeSim.UpdateCupMode(Manager<GameStateManager>.Instance.tuning, gameStateProxy, null);

            // i counts table positions; uIndex stays -1 until the simulation's user entry is met.
            int i = 0;
            int uIndex = -1;
            foreach (SimUtil.SimState.Entry entry in leagueSim.sortedTable)
            {
                TeamEntryData entryData = new TeamEntryData();
                entryData.Team = CupModeSim.GetOpponentTeamData(cupKey, (CupModeTeam)entry.team);
                if (entryData.Team != null)
                {
                    // The assertion runs only when a team was found for the entry, checking that
                    // the looked-up team matches the simulated row.
                    Debug.Assert(entryData.Team.name == entry.team.name, "Team Name Mismatch! " + entryData.Team.name + " vs. " + entry.team.name);
                }
                entryData.Name = string.Copy(entry.team.name);
                entryData.Record = new SeasonRecord();
                entryData.Record.Add(entry.record);

                standings.Teams.Add(i, entryData);

                // The uIndex < 0 test keeps the first matching position if the user entry appears
                // more than once.
                if (uIndex < 0 && leagueSim.userEntry == entry)
                {
                    uIndex = i;
                }
                ++i;
            }

            // If the user entry is never found, uIndex stays -1, and the Teams lookup two lines
            // below has no key -1.
            Debug.Assert(uIndex >= 0, "Could not find user entry in cup: " + cupKey);
            standings.UserIndex = uIndex;
            standings.UserTeam = standings.Teams[uIndex];

            // The user's row takes its team data from the manager, not from the cup opponent
            // lookup used for the other rows.
            standings.UserTeam.Team = owner.GetMyTeamData();
        }
        return standings;
    }

    /// <summary>
    /// Creates a cup only when no cup is active. Otherwise it returns false without running any
    /// transform.
    /// </summary>
    public bool StartCup(string cupKey)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        GameStateProxy gameStateProxy = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
        CupModeState cupState = gameStateProxy.GetDocument<CupModeState>();

        bool success = false;
        if (cupState == null || !cupState.GetIsCurrentCupActive())
        {
            TransformApi.CreateCupModeParams createCupmodeParams = new TransformApi.CreateCupModeParams();
            createCupmodeParams.CupKey = cupKey;
            // Seeds the match simulation from the system tick count, so the seed depends on when
            // the cup is started.
            createCupmodeParams.MatchSimRandomSeed = Environment.TickCount;
            success = Manager<GameStateManager>.Instance.DoTransformWithResult<TransformApi.CreateCupModeResult, TransformApi.CreateCupModeParams>(TransformApi.CreateCupMode, createCupmodeParams).success;
        }
        return success;
    }

    public bool GetIsCupComplete(string cupKey)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        GameStateProxy gameStateProxy = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
        CupModeState cupState = gameStateProxy.GetDocument<CupModeState>();

        bool isCupComplete = false;
        if (cupState != null)
        {
            isCupComplete = cupState.GetIsCupComplete(cupKey);
        }
        return isCupComplete;
    }

    /// <summary>
    /// Claims the rewards for a completed cup and, on a first win, records which cups that win
    /// unlocks. An incomplete cup yields an empty list and changes nothing.
    /// </summary>
    public IList<GeneralReward> GetCupRewards(string cupKey)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        GameStateManager stateManager = Manager<GameStateManager>.Instance;
        GameStateProxy gameStateProxy = stateManager.GetGameStateProxy(TeamType.User);
        CupModeState cupState = gameStateProxy.GetDocument<CupModeState>();

        List<GeneralReward> rewards = new List<GeneralReward>();

        bool isFirst = false;
        if (cupState != null && cupState.GetIsCupComplete(cupKey))
        {
            //rewards list is initialised in do transform
            TransformApi.ClaimCupModeRewardResult result = null;
            // The claim transform takes no cup key.
            result = stateManager.DoTransformWithResult<TransformApi.ClaimCupModeRewardResult>(TransformApi.TryClaimCupModeRewards);
            rewards.AddRange(result.rewards);
            isFirst = result.firstWin;
        }

        // Example: cup C needs A and B, and B is already won. A first win of A adds A to the won
        // list and C to the unlocked list; if B were not won, C would be skipped.
        if (isFirst)
        {
            _newlyWonCups.Add(cupKey);
            foreach (string groupKey in stateManager.tuning.cupmode.Groups.Keys)
            {
                foreach (string nextGroupCupKey in stateManager.tuning.cupmode.Groups[groupKey].CupKeys)
                {
                    // check this cup to see if it was one of the prerequeqites for a match
                    bool requiresNewestCup = false;
                    foreach (string prereqCupKey in stateManager.tuning.cupmode.Cups[nextGroupCupKey].CupPreReq.CupsWonKeys)
                    {
                        // Stops at the first prerequisite equal to the cup just won.
                        requiresNewestCup = prereqCupKey == cupKey;
                        if (requiresNewestCup)
                            break;
                    }
                    if (requiresNewestCup)
                    {
                        bool isValid = true;
                        foreach (string wonCupKey in stateManager.tuning.cupmode.Cups[nextGroupCupKey].CupPreReq.CupsWonKeys)
                        {
                            // The cup just won is accepted by its key, so only the other
                            // prerequisites are checked against the cup state.
                            isValid &= wonCupKey == cupKey || GetIsCupWon(wonCupKey) != CupWonState.None;
                        }
                        if (isValid)
                        {
                            _newlyUnlockedCups.Add(nextGroupCupKey);
                        }
                    }
                }
            }
        }

        return rewards;
    }

    /// <summary>
    /// Reports failure only for InsufficientFunds; any other result type counts as success.
    /// </summary>
    public bool RestartCup(string cupKey)
    {
        TransformApi.RestartCupModeParams echo = new TransformApi.RestartCupModeParams();
        echo.CupKey = cupKey;
        TransformApi.RestartCupModeResult result = null;
        result = Manager<GameStateManager>.Instance.DoTransformWithResult<TransformApi.RestartCupModeResult, TransformApi.RestartCupModeParams>(
              TransformApi.RestartCupMode,
              echo);
        return(result.Result != TransformApi.RestartCupModeResultType.InsufficientFunds);
    }

    /// <summary>
    /// Total games minus the games the user has played, taken from the stored cup state without
    /// consulting cupKey. Returns 0 when there is no cup state.
    /// </summary>
    public int GetCupMatchesLeftCount(string cupKey)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        GameStateProxy gameStateProxy = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
        CupModeState cupState = gameStateProxy.GetDocument<CupModeState>();

        int matchLeftCount = 0;

        if (cupState != null)
        {
            matchLeftCount = cupState.GetTotalGameCount() - cupState.GetUserGamesPlayedCount();
        }

        return matchLeftCount;
    }

    /// <summary>
    /// The restart cost comes from tuning, not from the user's state.
    /// </summary>
    public MatchInfoData GetRestartCost()
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        return Manager<GameStateManager>.Instance.tuning.cupmode.Setup.Snapshot.RestartCost;
    }

    /// <summary>
    /// Returns null unless cupKey is the active cup.
    /// </summary>
    public TeamData GetNextCupOpponent(string cupKey)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        GameStateProxy gameStateProxy = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
        CupModeState cupState = gameStateProxy.GetDocument<CupModeState>();

        TeamData nextCupOpponent = null;

        if (cupState != null && cupState.GetIsCupActive(cupKey))
        {
            GameStateData opponentGameStateData;
            string opponentId;
            CupModeTeam cupModeTeam;
            cupState.GetNextOpponent(out opponentGameStateData, out opponentId, out nextCupOpponent, out cupModeTeam);
        }

        return nextCupOpponent;
    }

    /// <summary>
    /// Passes no precomputed answer, so the helper scans all cups for an active one and looks up
    /// the group key itself.
    /// </summary>
    public CupData GetCupData(string cupKey)
    {
        return GetCupDataHelper(cupKey, null);
    }

    /// <summary>
    /// Returns the transform's Success flag without touching the session lists.
    /// </summary>
    public bool EndCup(string cupKey)
    {
        TransformApi.EndCupModeParams echo = new TransformApi.EndCupModeParams();
        echo.CupKey = cupKey;
        TransformApi.EndCupModeResult endCupModeResult = null;
        endCupModeResult = Manager<GameStateManager>.Instance.DoTransformWithResult<TransformApi.EndCupModeResult, TransformApi.EndCupModeParams>(
              TransformApi.EndCupMode,
              echo);
        return endCupModeResult.Success;
    }

    public void ClearNewlyUnlockedCups()
    {
        _newlyUnlockedCups.Clear();
    }

    public void ClearNewlyWonCups()
    {
        _newlyWonCups.Clear();
    }

    #endregion

    /// <summary>
    /// Returns null unless cupKey is the active cup.
    /// </summary>
    public TeamData GetOpponent(string cupKey, string teamId)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        GameStateProxy proxy = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
        CupModeState cupState = proxy.GetDocument<CupModeState>();

        TeamData teamData = null;
        if (cupState != null && cupState.GetIsCupActive(cupKey))
        {
            teamData = cupState.GetOpponentTeamData(teamId);
        }
        return teamData;
    }

    /// <summary>
    /// Assembles the CupData for one cup: its tuning, group key, prerequisite titles, state, lock,
    /// won state and colour. The session-list overrides are applied last.
    /// </summary>
    private CupData GetCupDataHelper(string cupKey, bool? activeCupExists = null, string groupKey = null)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        var owner = Manager<GameStateManager>.Instance;

        CupData cupData = new CupData();
        cupData.Data = owner.tuning.cupmode.Cups[cupKey];
        cupData.Key = cupKey;
        cupData.GroupKey = groupKey;
        // When no group key is given, the first group whose CupKeys contains the cup is used. If
        // no group does, GroupKey keeps the value passed in.
        if(string.IsNullOrEmpty(groupKey))
        {
            foreach (string key in owner.tuning.cupmode.Groups.Keys)
            {
                foreach(string cKey in owner.tuning.cupmode.Groups[key].CupKeys)
                {
                    if (cKey == cupKey)
                    {
                        cupData.GroupKey = key;
                    break;
                    }
                }
                // Leaves the outer loop once the inner loop has found the group.
                if(!string.IsNullOrEmpty(cupData.GroupKey))
                break;
            }
        }

        // Creates one prerequisite entry per won-cup key, in the same order, each titled from that
        // cup's tuning.
        cupData.Prereqs = new CupWonPrereqData[cupData.Data.CupPreReq.CupsWonKeys.Length];
        for (int i = 0; i < cupData.Data.CupPreReq.CupsWonKeys.Length; i++)
        {
            string wonCupKey = cupData.Data.CupPreReq.CupsWonKeys[i];
            cupData.Prereqs[i] = new CupWonPrereqData();
            cupData.Prereqs[i].Title = owner.tuning.cupmode.Cups[wonCupKey].Title;
        }

        bool isActiveCup = GetIsCupActive(cupKey);
        cupData.State = CupState.None;
        //if you have this cup state active and its data is in cupMode state
        cupData.LockState = CupLockState.None;
        // An active cup is Active and Unlocked. Any other cup is Unavailable while some cup is
        // active and Available when none is, and its lock state comes from its prerequisites.
        if (isActiveCup)
        {
            cupData.State = CupState.Active;
            cupData.LockState = CupLockState.Unlocked;
        }
        //if you do not have this cup state active
        else
        {
            // Uses the caller's precomputed answer when one is given; otherwise it scans every
            // cup.
            bool exists = activeCupExists.HasValue ? activeCupExists.Value : GetDoesActiveCupExist();
            if (exists)
            {
                cupData.State = CupState.Unavailable;
            }
            else
            {
                cupData.State = CupState.Available;
            }

            cupData.LockState = GetIsUnlocked(cupData.Data) ? CupLockState.Unlocked : CupLockState.Locked;
        }

        cupData.WonState = GetIsCupWon(cupKey);
        cupData.DifficultyColour = ImageCombiner.ToUnityColor(owner.tuning.opponentdifficulty.GetColour(cupData.Data.CupColourKey));
        // These overrides run after the rules above, so a cup in the session list shows
        // NewlyUnlocked even if it is the active cup.
        if (_newlyUnlockedCups.Contains(cupKey))
        {
            cupData.LockState = CupLockState.NewlyUnlocked;
        }

        if (_newlyWonCups.Contains(cupKey))
        {
            cupData.WonState = CupWonState.NewlyWon;
        }

        return cupData;
    }

    /// <summary>
    /// Returns true as soon as any cup in any group is active, and false if none is.
    /// </summary>
    private bool GetDoesActiveCupExist()
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        var owner = Manager<GameStateManager>.Instance;
        bool activeCupExists = false;
        foreach (string key in owner.tuning.cupmode.Groups.Keys)
        {
            foreach(var cKey in owner.tuning.cupmode.Groups[key].CupKeys)
            {
                activeCupExists |= GetIsCupActive(cKey);
                if(activeCupExists)
                break;
            }
            if(activeCupExists)
            break;
        }

        return activeCupExists;
    }

    private void OnReboot(RebootEvent evt, System.Object target)
    {
        // Resets the session highlights so that no cup shows as newly unlocked or newly won after
        // a reboot.
        ClearNewlyUnlockedCups();
        ClearNewlyWonCups();
        
        // Destroy the cached opponents when reboot.
        CupModeSim.ClearOpponentGameStateData();
    }
}
