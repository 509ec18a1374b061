/*
 * Implements ICupViewModel without reading any game state, returning hard-coded groups, cups,
 * standings, rewards and costs so the cup screens can run in isolation. Two flags answer the
 * active and complete queries for every cup key. They are set by the constructor's
 * TestCupViewModelState or by StartCup and EndCup. Cup states, and some lock and won states, are
 * drawn with UnityEngine.Random, and the cups built for a group are cached after the first call.
 */
using System;
using System.Collections.Generic;
using ZendaTro;
using static ZendaTro.CupModeTuningData;
using UnityEngine;

public class TestCupViewModel : ICupViewModel
{
    /// <summary>
    /// Shared by all keys: GetIsCupActive returns this flag whatever cup is asked about.
    /// </summary>
    private bool _IsCupStarted=false;
    /// <summary>
    /// Returned by GetIsCupComplete for any key; set by the End state or by EndCup.
    /// </summary>
    private bool _IsCupCompleted=false;
    private TestCupViewModelState _State;
    /// <summary>
    /// Filled on the first GetCupsForGroup call and returned on every later call, whatever group
    /// key is passed.
    /// </summary>
    List<CupData> cupsList;
    /// <summary>
    /// Trophy model suffixes: cup i gets the model name "CupGroup_" followed by CupNames[i].
    /// </summary>
    String[] CupNames = { "3Lions_Cup", "Easy_Peasy_Cup", "English_Elite_Cup", "Flamenco_Cup", "La_Copa", "Playa_Cup", "Royal_Cup", "Tea_Cup","Toro_Cup","Easy_Peasy_Cup" };
    /// <summary>
    /// Trophy slot for each generated cup, so the five cups take slots 0, 2, 4, 6 and 8.
    /// </summary>
    int[] cupSlots = { 0, 2, 4, 6, 8 };

    /// <summary>
    /// Leaves both flags false, so no cup reports as active or complete.
    /// </summary>
    public TestCupViewModel()
    {
    }

    /// <summary>
    /// All three named states mark the cup as started, and only End also marks it complete. Any
    /// other value leaves both flags false.
    /// </summary>
    public TestCupViewModel(TestCupViewModelState state)
    {
        _State = state;
        switch (state)
        {
            case TestCupViewModelState.Start:
                _IsCupCompleted = false;
                _IsCupStarted = true;
                break;

            case TestCupViewModelState.Continue:
                _IsCupStarted = true;
                _IsCupCompleted = false;
                break;

            case TestCupViewModelState.End:
                _IsCupCompleted = true;
                _IsCupStarted = true;
                break;
        }
    }


    #region model

    /// <summary>
    /// Returns the same three groups on every call, ignoring includeHidden and leaving each group's
    /// Key unset.
    /// </summary>
    public CupGroupData[] GetCupGroups(bool includeHidden = false)
    {
        var groups = new List<CupGroupData>();
        CupGroupData group1 = new CupGroupData {
            Data = new GroupData
            {
                Title = "England",
                Desc = "England Cup!",
                BackgroundImage = "flag_England_blur"                
            }
        };
        CupGroupData group2 = new CupGroupData {
             Data = new GroupData
            {
                Title = "Italy",
                Desc = "Italy Cup!",
                BackgroundImage = "flag_England_blur"
            }
        };
        CupGroupData group3 = new CupGroupData {
             Data = new GroupData
            {
                Title = "Spain",
                Desc = "Spain Cup!",
                BackgroundImage = "flag_England_blur"
            }
        };
        groups.Add(group1);
        groups.Add(group2);
        groups.Add(group3);
        return groups.ToArray();
        
    }

    /// <summary>
    /// Builds five cups once, keyed "0" to "4", all in group "1"; later calls return copies of the
    /// cached list.
    /// </summary>
    public CupData[] GetCupsForGroup(string groupKey)
    {
        if (cupsList != null)
            return cupsList.ToArray();

        cupsList = new List<CupData>();
        
        for (int i = 0; i < 5; i++)
        {
            CupData cupData = new CupData();
            cupData.GroupKey = "1";
            cupData.Key = i.ToString();

            cupData.DifficultyColour = new Color32(0,255,0,255);

            cupData.Data = new ZendaTro.CupModeTuningData.CupData();
            cupData.Data.Title = "Cup "+i.ToString();
            cupData.Data.Desc = "Cup Desc";

            cupData.Data.TrophyInfo = new TrophyData();
            cupData.Data.TrophyInfo.SlotIndex = cupSlots[i];
            cupData.Data.TrophyInfo.ModelName = "CupGroup_"+CupNames[i];

            cupData.Data.Rewards = new ZendaTro.GeneralReward[1];
            cupData.Data.Rewards[0] = new ZendaTro.GeneralReward();
            cupData.Data.Rewards[0].TemplateCardIDs = new System.Collections.Generic.List<string>();
            cupData.Data.Rewards[0].TemplateCardIDs.Add("930efac2-19c4-49fe-9f6f-d4a13fda654c");

            cupData.Data.CupOpponentInfo = new CupOpponentData();
            cupData.Data.CupDifficultyLocKey =  "BEGINNERZ!";
            cupData.Data.CupColourKey = "Beginner";

            // Unity's integer Range excludes its upper bound, so the state is one of CupState
            // values 0 to 2.
            int randState = UnityEngine.Random.Range(0, 3);
            cupData.State = (CupState)randState;

            // Active cups show as Unlocked, and every other drawn state shows as NewlyUnlocked; no
            // generated cup is marked won.
            if (cupData.State == CupState.Active)
            {
                cupData.LockState = CupLockState.Unlocked;
                cupData.WonState = CupWonState.None;
            }
            else
            {
                cupData.LockState = CupLockState.NewlyUnlocked;
                cupData.WonState = CupWonState.None;
            }
            cupsList.Add(cupData);
        }


        return cupsList.ToArray();
    }

    public string GetCurrentCupKey()
    {
        return "1";
    }


    public bool GetIsCupActive(string cupKey)
    {
        return _IsCupStarted;
    }


    /// <summary>
    /// Returns null instead of match parameters.
    /// </summary>
    public CupMatchInitParams GetCurrentCupMatchInitParams(string cupKey, bool assertOnError = true)
    {
        return null;
    }

    /// <summary>
    /// Builds twenty identical records named Team 1 to Team 20, keyed 0 to 19, with the user at
    /// index 0.
    /// </summary>
    public CupStandingsData GetCurrentCupStandings(string cupKey)
    {
        CupStandingsData standings = new CupStandingsData();
        standings.Teams = new SortedList<int, TeamEntryData>();

        
        for(int i=0;i<20;i++)
        {
                TeamEntryData entryData = new TeamEntryData();

                entryData.Name = "Team " + (i+1).ToString();
                entryData.Record = new SeasonRecord();
                entryData.Record.Draws = 10;
                entryData.Record.Wins = 10;
                entryData.Record.Losses = 10;
                entryData.Record.GoalsScored = 10;
                entryData.Record.GoalsConceded = 22;
                
                standings.Teams[i]  = entryData;
        }      
        
        standings.UserIndex = 0;
        standings.UserTeam = standings.Teams[standings.UserIndex];
        
        return standings;
    }

    public bool StartCup(string cupKey)
    {
        _IsCupStarted = true;
        return true;
    }

    public bool GetIsCupComplete(string cupKey)
    {
        return _IsCupCompleted;
    }

    /// <summary>
    /// Returns one reward of 10 standard currency on every call, whatever the cup.
    /// </summary>
    public IList<GeneralReward> GetCupRewards(string cupKey)
    {
        GeneralReward reward = new GeneralReward ();
        reward.Currency = new Dictionary<CurrencyType, int> ();
        reward.Currency [CurrencyType.Standard] = 10;

        IList<GeneralReward> rewards = new List<GeneralReward>();
        rewards.Add (reward);
        return rewards;
    }

    public bool RestartCup(string cupKey)
    {
        return true;
    }


    /// <summary>
    /// Always returns 10, whatever the cup.
    /// </summary>
    public int GetCupMatchesLeftCount(string cupKey)
    {
        return 10;
    }

    /// <summary>
    /// Builds a new cost of 20 standard currency on each call.
    /// </summary>
    public MatchInfoData GetRestartCost()
    {
        MatchInfoData _restartCost = new MatchInfoData ();
        _restartCost.currencyCost = new CurrencyDict ();
        _restartCost.currencyCost[CurrencyType.Standard] = 20;

        return _restartCost;
    }

    public TeamData GetNextCupOpponent(string cupKey)
    {
        TeamData openentData = new TeamData ();
        return openentData;
    }

    /// <summary>
    /// Returns the same fixed cup on each call with a random state. An active cup also draws a won
    /// state from CupWonState values 0 to 2, and any other cup draws a lock state from CupLockState
    /// values 0 and 1.
    /// </summary>
    public CupData GetCupData(string cupKey)
    {
        CupData cupData = new CupData();
        cupData.GroupKey = "1";
        cupData.Key = "1";

        cupData.DifficultyColour = new Color32(255,0,127,255);

        cupData.Data = new ZendaTro.CupModeTuningData.CupData();
        cupData.Data.Title = "Cup 1";
        cupData.Data.Desc = "Cup Desc";

        cupData.Data.TrophyInfo = new TrophyData();
        cupData.Data.TrophyInfo.SlotIndex = 0;
        cupData.Data.TrophyInfo.ModelName = "CupGroup_"+CupNames[0];

        cupData.Data.CupOpponentInfo = new CupOpponentData();
        cupData.Data.CupColourKey = "Beginner";
        cupData.Data.CupDifficultyLocKey =  "BEGINNERZ!";

        int randState = UnityEngine.Random.Range(0, 3);
        cupData.State = (CupState)randState;

        if (cupData.State == CupState.Active)
        {
            cupData.LockState = CupLockState.Unlocked;
            cupData.WonState = (CupWonState)Convert.ToInt32(UnityEngine.Random.Range(0, 3));
        }
        else
        {
            int randLockState = UnityEngine.Random.Range(0, 2);
            cupData.LockState = (CupLockState)randLockState;
            cupData.WonState = CupWonState.None;
        }
        return cupData;
    }

    /// <summary>
    /// Marks the cup complete and leaves the started flag as it was.
    /// </summary>
    public bool EndCup(string cupKey)
    {
        _IsCupCompleted = true;
        return true;
    }

    /// <summary>
    /// Does nothing, since this class keeps no newly-unlocked or newly-won lists.
    /// </summary>
    public void ClearNewlyUnlockedCups()
    {
    }

    public void ClearNewlyWonCups()
    {
    }

    #endregion
    #region ICupViewModel implementation


    /// <summary>
    /// Returns null for any opponent.
    /// </summary>
    public TeamData GetOpponent(string cupKey, string teamId)
    {
        return null;
    }

    #endregion


}
