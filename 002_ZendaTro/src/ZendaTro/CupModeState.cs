/*
 * Runs a round-robin cup. CupModeState is the persisted document that holds the active cup, the
 * user's record, the opponents and the saved random states. CupModeSim keeps a static cache of
 * generated opponent game states, keyed by cup key and then by team. TrySetOpponents must fill
 * that cache before UpdateCupMode or GetNextOpponent reads it. RoundRobinState turns a round index
 * into pairings, with the user added last as a blank placeholder team. UpdateCupMode replays each
 * computer-versus-computer match from the saved random state, so the same inputs give the same
 * table, and writes the results into the cached states.
 */
using System;
using System.Collections.Generic;
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZendaTro
{
    public static class CupModeSim
    {
		/// <summary>
		/// This difficulty applies when an opponent has no property data, and it is the starting
		/// difficulty of every new CupModeTeam.
		/// </summary>
		public const string DEFAULT_OPPONENT_DIFFICULTY = "Amateur";
        /// <summary>
        /// The outer key is the cup key and the inner key is the CupModeTeam instance from
        /// CupModeState.Opponents. Being a static field, it lives only as long as the process, and
        /// TrySetOpponents rebuilds it.
        /// </summary>
        private static hhDictionary<string, hhDictionary<CupModeTeam, GameStateData>> _opponentGameStateData;

        /// <summary>
        /// Creates the cache on first access, so callers never see null.
        /// </summary>
        public static hhDictionary<string, hhDictionary<CupModeTeam, GameStateData>> OpponentGameStateData()
        {
            if(_opponentGameStateData == null)
            {
                _opponentGameStateData = new hhDictionary<string, hhDictionary<CupModeTeam, GameStateData>>();
            }
            return _opponentGameStateData;
        }

        /// <summary>
        /// Returns null when either the cup key or the team is absent from the cache, instead of
        /// throwing.
        /// </summary>
        public static GameStateData GetOpponentGameStateData(string cupKey, CupModeTeam cupModeTeam)
        {
            GameStateData gameState = null;
            if(OpponentGameStateData().ContainsKey(cupKey) &&
                OpponentGameStateData()[cupKey].ContainsKey(cupModeTeam))
            {
                gameState = OpponentGameStateData()[cupKey][cupModeTeam];
            }
            return gameState;
        }

        /// <summary>
        /// Returns null when the cached state is missing; otherwise returns that state's team.
        /// </summary>
        public static TeamData GetOpponentTeamData(string cupKey, CupModeTeam cupModeTeam)
        {
            TeamData teamData = null;
            GameStateData gameStateData = GetOpponentGameStateData(cupKey, cupModeTeam);
            if(gameStateData != null)
            {
                teamData = gameStateData.team;
            }
            return teamData;
        }

        public static void ClearOpponentGameStateData()
        {
            OpponentGameStateData().Clear();
        }

        /// <summary>
        /// Builds a fresh league table for the active cup, and returns null when no cup is active.
        /// gamesPlayed defaults to the user's own count and is clamped to the cup's total; for
        /// example, 20 with a total of 14 replays only 14 rounds. Each call starts again from the
        /// stored opponent records, so simulated results never reach the persisted Opponents, only
        /// the cached game states.
        /// </summary>
        public static SimUtil.SimState UpdateCupMode(ITuningData tuning, GameStateProxy gs, int? gamesPlayed = null)
        {
            SimUtil.SimState simState = null;
            CupModeState c = gs.GetDocument<CupModeState>();
            if(c != null && c.GetIsCurrentCupActive())
            {
                // Makes sure the cache holds a state for every opponent, because the simulation
                // below reads each team's rating from it.
                c.TrySetOpponents(tuning,gs);

                gamesPlayed = gamesPlayed.HasValue ? gamesPlayed.Value : c.GetUserGamesPlayedCount();
                int totalGameCount = c.GetTotalGameCount();

                simState = new SimUtil.SimState();
                simState.sortedTable = new List<SimUtil.SimState.Entry>(c.Opponents.Count);
                if(gamesPlayed.HasValue && gamesPlayed.Value > totalGameCount)
                {
                    gamesPlayed = totalGameCount;
                }

                hhDictionary<CupModeTeam, SimUtil.SimState.Entry> opponentEntries = new hhDictionary<CupModeTeam, SimUtil.SimState.Entry>();
                // Each entry starts from the opponent's persisted record, which SetOpponentRecord
                // updates after the user plays that team.
                foreach(CupModeTeam team in c.Opponents)
                {
                    SimUtil.SimState.Entry entry = new SimUtil.SimState.Entry(team);
                    entry.record.Add(team.record);
                    simState.sortedTable.Add(entry);
                    opponentEntries.Add(team, entry);
                }

                hhRandom r = new hhRandom();
                r.SetState(c.RandomState.ToObject<hhRandom.WHState>());
                hhRandom rSim = new hhRandom();
                // rSim is rebuilt from the saved state on every call, so replaying the same rounds
                // draws the same numbers and gives the same outcomes.
                rSim.SetState(c.MatchSimRandomState.ToObject<hhRandom.WHState>());
                // Round i pairs teams exactly as the user's i-th game was paired. Matches that
                // involve the user are skipped, because their results are already in UserRecord
                // and in the opponent records.
                for(int i=0;(gamesPlayed.HasValue && i<gamesPlayed.Value);++i)
                {
                    RoundRobinState roundRobin = new RoundRobinState(c.Opponents);
                    RoundRobinState.MatchData[] matchdatas = roundRobin.GetMatchups(i);
                    foreach(RoundRobinState.MatchData matchData in matchdatas)
                    {
                        if(!matchData.ContainsUser())
                        {
                            // get gamestatedata for both teams and generate random state to simulate match play
                            GameStateData aState = GetOpponentGameStateData(c.CupKey, matchData.teams[0]);
                            GameStateData bState = GetOpponentGameStateData(c.CupKey, matchData.teams[1]);
                            // Skill is the team rating times a random factor. The match is a draw
                            // when the gap is within the weaker skill times DrawPercentage. For
                            // example, skills 50 and 40 with 0.1 give a draw band of 4; the margin
                            // of 10 is larger, so team A wins.
                            float drawPerc = c.Snapshot.DrawPercentage;
                            float aSkill = aState.team.CalculateTeamRating(aState) * rSim.NextFloat();
                            float bSkill = bState.team.CalculateTeamRating(bState) * rSim.NextFloat();
                            float drawDist = Math.Min(aSkill, bSkill) * drawPerc;
                            float margin = (aSkill - bSkill);
                            MatchResult result = MatchResult.Count;
                            if(Math.Abs(margin) <= drawDist)
                            {
                                result = MatchResult.Draw;
                            }
                            else if(margin > 0.0f)
                            {
                                result = MatchResult.Win;
                            }
                            else
                            {
                                result = MatchResult.Loss;
                            }
                            SimUtil.SimState.Entry a = opponentEntries[matchData.teams[0]];
                            SimUtil.SimState.Entry b = opponentEntries[matchData.teams[1]];
                            // Team B gets the reversed result, so each simulated match adds one
                            // game to both records.
                            a.record[result]++;
                            b.record[result.Reverse()]++;
                            // One sample is drawn from the tuned score-difference distribution for
                            // this result. The Loss case negates it before adding it; Win and Draw
                            // add it directly.
                            int goalDiff = (int)rSim.DiscretePDF(c.Snapshot.ScoreDiff[result],1)[0];
                            switch(result)
                            {
                                case MatchResult.Win:
                                    a.record.GoalsScored += goalDiff;
                                    b.record.GoalsConceded += goalDiff;
                                    break;
                                case MatchResult.Loss:
                                    a.record.GoalsConceded += -goalDiff;
                                    b.record.GoalsScored += -goalDiff;
                                    break;
                                case MatchResult.Draw:
                                    a.record.GoalsScored += goalDiff;
                                    b.record.GoalsConceded += goalDiff;
                                    break;
                            }
                        }
                    }
                }
                // The user entry's team carries only the user's name, and its record is set to
                // UserRecord instead of being rebuilt.
                simState.userEntry = new SimUtil.SimState.Entry(new CupModeTeam() { name = gs.userTeam.name });
                simState.userEntry.record = c.UserRecord;
                simState.UpdateSortedTable();
                // Copies each simulated record into a new SeasonRecord on the cached opponent
                // team, so later reads of that team see the current standings. Entries with no
                // cached state are skipped.
                foreach(SimUtil.SimState.Entry e in simState.sortedTable)
                {
                    GameStateData g = GetOpponentGameStateData(c.CupKey, (CupModeTeam)e.team);
                    if(g != null)
                    {
                        g.team.record = new SeasonRecord();
                        g.team.record.Add(e.record);
                    }
                }
            }

            return simState;
        }

        /// <summary>
        /// Builds a circle-method schedule over the opponents, plus a placeholder user team placed
        /// last in the array.
        /// </summary>
        public class RoundRobinState
        {
            private CupModeTeam[] _competitors;
            private CupModeTeam _userTeam;

            /// <summary>
            /// The placeholder user team is a new CupModeTeam on each construction, so MatchData
            /// can only recognise the user that belongs to this same instance.
            /// </summary>
            public RoundRobinState(List<CupModeTeam> opponents)
            {
                int count = opponents.Count;
                _competitors = new CupModeTeam[count + 1];
                for(int i=0;i<count;++i)
                {
                    _competitors[i] = opponents[i];
                }
                _userTeam = new CupModeTeam();
                _competitors[count] = _userTeam;
            }

            /// <summary>
            /// Slot 0 stays fixed and the other slots rotate by gamesPlayed modulo rounds; then
            /// slot k plays slot N-1-k. With three opponents (N is 4, rounds is 3) and gamesPlayed
            /// 1, scheduleArray is [0,3,1,2], giving opponent 0 vs opponent 2 and the user vs
            /// opponent 1. With gamesPlayed 0 it is [0,1,2,3], and the user meets opponent 0. Past
            /// the number of rounds the schedule repeats, and with an odd N one competitor sits out
            /// each round.
            /// </summary>
            public MatchData[] GetMatchups(int gamesPlayed)
            {
                int halfCompetitors = _competitors.Length / 2;
                MatchData[] matchDatas = new MatchData[halfCompetitors];
                // When there are no opponents, the array has length 0 and the schedule is skipped.
                if(_competitors.Length > 1)
                {
                    int rounds = _competitors.Length - 1;
                    int[] scheduleArray = new int[_competitors.Length];
                    scheduleArray[0] = 0;
                    var round = gamesPlayed % rounds;
                    for(int iRound=0; iRound < rounds; iRound++)
                    {
                        int i = iRound - round;
                        // Negative offsets wrap around, and the increment then moves the value
                        // into 1..rounds, leaving index 0 to the fixed competitor.
                        scheduleArray[iRound + 1] = i>=0 ? i: rounds + i;
                        scheduleArray[iRound + 1]++;
                    }
                    for(int iTeam=0; iTeam < halfCompetitors; iTeam++)
                    {
                        matchDatas[iTeam] = new MatchData();
                        matchDatas[iTeam].teams[0] = GetMatchTeam(iTeam,scheduleArray);
                        matchDatas[iTeam].teams[1] = GetMatchTeam(_competitors.Length - 1 - iTeam, scheduleArray);
                        matchDatas[iTeam].SetUserIndex(_userTeam);
                    }
                }
                return matchDatas;
            }

            /// <summary>
            /// Maps a schedule slot to the competitor that is currently rotated into it.
            /// </summary>
            private CupModeTeam GetMatchTeam(int competitorIndex,int[] scheduleLUT)
            {
                competitorIndex = scheduleLUT[competitorIndex];
                return _competitors[competitorIndex];
            }

            /// <summary>
            /// One pairing. userIndex stays -1 unless SetUserIndex finds the placeholder user team
            /// in one of the two slots.
            /// </summary>
            public class MatchData
            {
                public const int TEAM_COUNT = 2;
                public CupModeTeam[] teams;
                public int userIndex;

                public MatchData()
                {
                    userIndex = -1;
                    teams = new CupModeTeam[TEAM_COUNT];
                }

                public void SetUserIndex(CupModeTeam userTeam)
                {
                    for(int i=0;i<TEAM_COUNT;++i)
                    {
                        if(teams[i] == userTeam)
                        {
                            userIndex = i;
                            break;
                        }
                    }
                }

                public bool ContainsUser()
                {
                    return userIndex >= 0;
                }

                public CupModeTeam GetOpponent()
                {
                    bool hasUser = ContainsUser();
                    CupModeTeam opponentTeam = null;
                    if(hasUser)
                    {
                        // 1-userIndex picks the other of the two slots.
                        opponentTeam = teams[1-userIndex];
                    }
                    return opponentTeam; 
                }
                
                public override string ToString()
                {
                    // Teams with an empty name are shown as User, which is how the placeholder
                    // user team appears.
                    string team0 = string.IsNullOrEmpty(teams[0].name) ? "User" : teams[0].name;
                    string team1 = string.IsNullOrEmpty(teams[1].name) ? "User" : teams[1].name;
                    string s = "Matchup: " + team0 + " vs. " + team1 + "\n";
                    return s;
                }
            }
        }
    }
    
    /// <summary>
    /// With opt-in serialization, only difficulty, record and teamId are saved among the members
    /// declared here.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CupModeTeam : SimUtil.SimTeam
    {
        [JsonProperty]
        public string difficulty;
        [JsonProperty]
        public SeasonRecord record;
        [JsonProperty]
        public string teamId;
        
        public CupModeTeam()
        {
            name = string.Empty;
            logo = string.Empty;
            record = new SeasonRecord();
            teamId = string.Empty;
            difficulty = CupModeSim.DEFAULT_OPPONENT_DIFFICULTY;
        }

        public static CupModeTeam Create(ITuningData tuning, hhRandom r)
        {
            return new CupModeTeam()
            {
                name = r.Choice(tuning.teamnames.TeamNames),
                logo = "placeholder"
            };
        }
        /// <summary>
        /// When no teamId is given, the generated team's _id is used; SetCupTeamOpponents passes
        /// the opponent's index as a string.
        /// </summary>
        public static CupModeTeam Create(GameStateData opponentState, string teamId = null)
        {
            return new CupModeTeam()
            {
                name = opponentState.team.name,
				logo = "placeholder",
                teamId = string.IsNullOrEmpty(teamId) ? opponentState.team._id : teamId,
            };
        }
    }

    /// <summary>
    /// The persisted state of the current cup; ResetActiveState clears everything except WonCups.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CupModeState : Document
    {
        [JsonProperty]
        public CupModeTuningData.CupData Cup;
        [JsonProperty]
        public SeasonRecord UserRecord;
        [JsonProperty]
        public string CupKey;
        [JsonProperty]
        public List<CupModeTeam> Opponents;
        [JsonProperty]
        public CupModeTuningData.SnapshotData Snapshot;
        [JsonProperty]
        public JObject RandomState;
        [JsonProperty]
        public JObject MatchSimRandomState;
        [JsonProperty]
        public List<string> WonCups;

        /// <summary>
        /// Leaves every field null; the ApiParams overload is the one that sets up an empty cup.
        /// </summary>
        public CupModeState()
        {
        }

        public CupModeState(ApiParams apiParams)
        {
            ResetActiveState();
            WonCups = new List<string>();
        }
                
        /// <summary>
        /// Throws InvalidTransformationException when no cup is active, because the simulation
        /// returns null in that case.
        /// </summary>
        public int GetUserRankInCurrentCup(ITuningData tuning, GameStateProxy userProxy)
        {
            SimUtil.SimState userState = CupModeSim.UpdateCupMode(tuning, userProxy);
            if(userState == null)
            {
                throw new InvalidTransformationException("Cannot calculate Cup Mode Sim State for Cup Key '" + CupKey + "'!");
            }
            int rank = userState.GetRank(userState.userEntry);
            return rank;
        }

        /// <summary>
        /// Ranks are added in the order of opponentTeams. A team that is not found in the table
        /// adds nothing, so the list can be shorter than the input.
        /// </summary>
        public List<int> GetOpponentRanksInCurrentCup(ITuningData tuning, GameStateProxy userProxy, List<CupModeTeam> opponentTeams)
        {
            List<int> opponentRanks = new List<int>();
            SimUtil.SimState userState = CupModeSim.UpdateCupMode(tuning, userProxy);
            foreach(CupModeTeam modeTeam in opponentTeams)
            {
                foreach(SimUtil.SimState.Entry entry in userState.sortedTable)
                {
                    if(entry.team == modeTeam)
                    {
                        opponentRanks.Add(userState.GetRank(entry));
                        break;
                    }
                }
            }
            return opponentRanks;
        }

        /// <summary>
        /// The user takes one table slot, so a TableTeamCount of 8 gives 7 opponents. Knockout and
        /// TableKnockout leave the count at 0, as does an inactive cup.
        /// </summary>
        private int GetOpponentCount()
        {
            int opponentCount = 0;
            if(GetIsCurrentCupActive())
            {
                switch(Cup.Structure)
                {
                    case CupModeTuningData.StructureType.Knockout:
                        
                        break;
                    case CupModeTuningData.StructureType.Table:
                        opponentCount = Cup.TableTeamCount-1;
                        break;
                    case CupModeTuningData.StructureType.TableKnockout:
                        
                        break;
                }
            }
            return opponentCount;
        }

        /// <summary>
        /// Each opponent is met TableTeamPlayCount times; for example, 7 opponents played twice
        /// gives 14 games. Any other structure gives 0.
        /// </summary>
        public int GetTotalGameCount()
        {
            int count = 0;
            if(GetIsCurrentCupActive())
            {
                switch(Cup.Structure)
                {
                    case CupModeTuningData.StructureType.Knockout:
                        
                        break;
                    case CupModeTuningData.StructureType.Table:

                        count = GetOpponentCount() * Cup.TableTeamPlayCount;
                        break;
                    case CupModeTuningData.StructureType.TableKnockout:
                        
                        break;
                }
            }
            return count;
        }

        public int GetUserGamesPlayedCount()
        {
            return UserRecord != null ? UserRecord.GamesPlayed : 0;
        }

        /// <summary>
        /// The cached opponent states are removed before CupKey is cleared, because after that the
        /// old key is no longer known. WonCups is kept.
        /// </summary>
        public void ResetActiveState()
        {
            if(!string.IsNullOrEmpty(CupKey))
            {
                CupModeSim.OpponentGameStateData().Remove(CupKey);
            }

            UserRecord = new SeasonRecord();
            CupKey = string.Empty;
            Cup = null;
            Opponents = new List<CupModeTeam>();
            Snapshot = null;
            RandomState = null;
            MatchSimRandomState = null;
        }

        /// <summary>
        /// StructureType.Count serves as a "no structure" value, so a cup with that structure
        /// counts as inactive.
        /// </summary>
        public bool GetIsCurrentCupActive()
        {
            return Cup != null && Cup.Structure != CupModeTuningData.StructureType.Count;
        }

        public bool GetIsCupActive(string cupKey)
        {
            return GetIsCurrentCupActive() && CupKey == cupKey;
        }

        /// <summary>
        /// A cup that is not active under this key is reported as incomplete.
        /// </summary>
        public bool GetIsCupComplete(string cupKey)
        {
            bool complete = GetIsCupActive(cupKey) && GetUserGamesPlayedCount() >= GetTotalGameCount();
            return complete;
        }

        /// <summary>
        /// All outputs start at empty defaults, and they stay that way when the cup is complete or
        /// when the user has no match in the round given by UserRecord.GamesPlayed. The opponent
        /// comes from the same round-robin schedule that UpdateCupMode replays.
        /// </summary>
        public void GetNextOpponent(out GameStateData opponentGameState, out string opponentTeamId, out TeamData teamData, out CupModeTeam cupModeTeam)
        {
            opponentGameState = null;
            opponentTeamId = string.Empty;
            teamData = null;
            cupModeTeam = null;
            if(!GetIsCupComplete(CupKey))
            {
                CupModeSim.RoundRobinState rrs = new CupModeSim.RoundRobinState(Opponents);
                CupModeSim.RoundRobinState.MatchData[] matches = rrs.GetMatchups(UserRecord.GamesPlayed);
                foreach(CupModeSim.RoundRobinState.MatchData m in matches)
                {
                    if(m.ContainsUser())
                    {
                        cupModeTeam = m.GetOpponent();
                        break;
                    }
                }
                if(cupModeTeam != null)
                {
                    opponentGameState = CupModeSim.GetOpponentGameStateData(CupKey, cupModeTeam);
                    opponentTeamId = cupModeTeam.teamId;
                    if(opponentGameState != null)
                    {
                        teamData = opponentGameState.team;
                    }
                }
            }
        }

        /// <summary>
        /// Generates GetOpponentCount opponents from RandomState, with ids left unconsumed. It adds
        /// one CupModeTeam per opponent to Opponents, with the index as teamId and the tuned
        /// difficulty, and does not clear the list first.
        /// </summary>
        public void SetCupTeamOpponents(ITuningData tuning, GameStateData gs)
        {
            if(GetIsCurrentCupActive())
            {
                // need to set up random state to be compatible with Generator                
                ApiParams localParams = new ApiParams();
                localParams.tuning = tuning;
                localParams.consumeIds = false;
                localParams.r.SetState(RandomState.ToObject<hhRandom.WHState>());
                GameStateProxy gsProxy = new GameStateProxy(gs, localParams);
                // Index i selects the i-th property entry. Past the end of that list, the default
                // difficulty applies and the team keeps its generated look.
                for(int i=0, count = GetOpponentCount(); i< count; ++i)
                {
                    GameStateData opponent = GameStateData.CreateEmpty();
                    CupModeTuningData.OpponentPropertyData property = GetOpponentTeamPropertyData(Cup.CupOpponentInfo.Properties, i);
                    string difficulty = GetDifficultyFromProperty(property);

                    TeamInfo.CreateOpponentTeam(localParams, opponent, gsProxy, tuning.opponentdifficulty.Difficulty.get(difficulty, null));
                    ApplyOpponentPropertyData(property, opponent.team);
                    CupModeTeam cmt = CupModeTeam.Create(opponent, i.ToString());
                    cmt.difficulty = difficulty;
                    Opponents.Add(cmt);
                }

            }
        }

        /// <summary>
        /// Rebuilds the cached opponent game states when the cached count differs from
        /// Opponents.Count, when no entry exists for CupKey, or when any cached state is null, and
        /// returns whether it rebuilt. For example, two persisted opponents with no cache entry
        /// give counts of 2 and 0, so it rebuilds.
        /// </summary>
        public bool TrySetOpponents(ITuningData tuning, GameStateProxy userProxy)
        {
            bool setOpponents = false;
            if(GetIsCurrentCupActive())
            {
                int cupOpponentCount = Opponents.Count;
                bool stateExists = CupModeSim.OpponentGameStateData().ContainsKey(CupKey);
                int gameStateOpponentCount = stateExists ? CupModeSim.OpponentGameStateData()[CupKey].Count : 0;
                if(cupOpponentCount != gameStateOpponentCount)
                {
                    setOpponents = true;                    // clear out the old team state if any team is null - must be missing keys
                }
                else if(stateExists)
                {
                    bool hasNulls = false;
                    foreach(GameStateData g in CupModeSim.OpponentGameStateData()[CupKey].Values)
                    {
                        hasNulls |= g == null;
                        if(hasNulls) break;
                    }
                    setOpponents = hasNulls;
                }
                else
                {
                    // Reached only when both counts are 0 and no cache entry exists.
                    setOpponents = true;
                }

                if(setOpponents)                    // needs setting
                {
                    if(stateExists)                 // clear the state data
                    {
                        CupModeSim.OpponentGameStateData()[CupKey].Clear();
                    }
                    else
                    {
                        CupModeSim.OpponentGameStateData().Add(CupKey, new hhDictionary<CupModeTeam, GameStateData>());
                    }
                    // Seeds from RandomState and walks the same index order as
                    // SetCupTeamOpponents, pairing the i-th generated state with Opponents[i].
                    // Opponents must hold at least GetOpponentCount entries.
                    ApiParams localParams = new ApiParams();
                    localParams.tuning = tuning;
                    localParams.consumeIds = false;
                    localParams.r.SetState(RandomState.ToObject<hhRandom.WHState>());
                    for(int i=0, count = GetOpponentCount(); i< count; ++i)
                    {
                        GameStateData opponent = GameStateData.CreateEmpty();
                        CupModeTuningData.OpponentPropertyData property = GetOpponentTeamPropertyData(Cup.CupOpponentInfo.Properties, i);
                        TeamInfo.CreateOpponentTeam(localParams, opponent, userProxy, tuning.opponentdifficulty.Difficulty[GetDifficultyFromProperty(property)]);
                        ApplyOpponentPropertyData(property, opponent.team);
                        CupModeSim.OpponentGameStateData()[CupKey].Add(Opponents[i],opponent);
                    }
                }
            }
            return setOpponents;
        }

        private static string GetDifficultyFromProperty(CupModeTuningData.OpponentPropertyData propertyData)
        {
            string difficulty = CupModeSim.DEFAULT_OPPONENT_DIFFICULTY;
            if(propertyData != null)
            {
                difficulty = propertyData.Difficulty;
            }
            return difficulty;
        }

        /// <summary>
        /// Overrides the name (with a three-letter short name), the palette and the texture only
        /// where the property gives a non-empty value, and returns whether any of them was applied.
        /// </summary>
        private static bool ApplyOpponentPropertyData(CupModeTuningData.OpponentPropertyData propertyData, TeamData opponent)
        {
            int foundPropertyCount = 0;
            if(propertyData != null && opponent != null)
            {
                if(!string.IsNullOrEmpty(propertyData.TeamName))
                {
                    opponent.name = propertyData.TeamName;
                    opponent.shortName = GetOpponentShortTeamName(opponent.name);
                    ++foundPropertyCount;
                }
                if(!string.IsNullOrEmpty(propertyData.PaletteId))
                {
                    opponent.paletteId = propertyData.PaletteId;
                    ++foundPropertyCount;
                }
                if(!string.IsNullOrEmpty(propertyData.TextureId))
                {
                    opponent.textureId = propertyData.TextureId;
                    ++foundPropertyCount;
                }
            }
            return foundPropertyCount > 0;
        }

        /// <summary>
        /// Returns null when the list is missing or the index is past its end; callers turn that
        /// into the default difficulty and no overrides.
        /// </summary>
        private static CupModeTuningData.OpponentPropertyData GetOpponentTeamPropertyData(List<CupModeTuningData.OpponentPropertyData> teamProperties, int index)
        {
            CupModeTuningData.OpponentPropertyData teamProperty = null;
            if(teamProperties != null && index < teamProperties.Count)
            {
                teamProperty = teamProperties[index];
            }
            return teamProperty;
        }

        /// <summary>
        /// Takes the first three letters in upper case; for example, Rovers gives ROV. Names
        /// shorter than three characters give an empty string.
        /// </summary>
        private static string GetOpponentShortTeamName(string teamName)
        {
            string shortName = string.Empty;
            if(!string.IsNullOrEmpty(teamName) && teamName.Length >= 3)
            {
                shortName = teamName.Substring(0, 3).ToUpper();
            }
            return shortName;
        }

        /// <summary>
        /// Matches on teamId and updates the first opponent found. When none matches, it returns a
        /// new, unattached record and stores nothing.
        /// </summary>
        public SeasonRecord SetOpponentRecord(string id, MatchResult result, int goalsConceded, int goalsScored)
        {
            foreach(CupModeTeam t in Opponents)
            {
                if(t.teamId == id)
                {
                    t.record[result]++;
                    t.record.GoalsConceded += goalsConceded;
                    t.record.GoalsScored += goalsScored;
                    return t.record;
                }
            }
            return new SeasonRecord();
        }
        
        public TeamData GetOpponentTeamData(string id)
        {
            TeamData teamData = null;
            foreach(CupModeTeam t in Opponents)
            {
                if(t.teamId == id)
                {
                    teamData = CupModeSim.GetOpponentTeamData(CupKey, t);
                    break;
                }
            }
            return teamData;
        }

        /// <summary>
        /// Records the user's result, then records the reversed result on the opponent with the
        /// goals swapped. For example, a 3-1 user win gives the user a Win with 3 scored and 1
        /// conceded, and gives the opponent a Loss with 3 conceded and 1 scored.
        /// </summary>
        internal SeasonRecord UpdateCupModeProgress(TransformApi.WriteMatchResultsParams inParams, MatchInputData matchInput)
        {
            this.UserRecord[inParams.matchResult]++;
            this.UserRecord.GoalsScored += inParams.goals;
            this.UserRecord.GoalsConceded += inParams.opponentGoals;
            string id = matchInput.teams[TeamType.Opponent].cupModeId;
            return this.SetOpponentRecord(id, MatchResultExt.Reverse(inParams.matchResult), inParams.goals, inParams.opponentGoals);
        }
    }
}
