/*
 * Shared tournament constants and helpers: parsing and formatting reward tier keys, state checks
 * on ITournament, building a tinted trophy model, splitting configured tournaments into current
 * and upcoming lists, and navigating to tournament screens. The navigation helpers use
 * ScreenManager.Instance and TournamentManager.Instance() directly, so they need both to exist.
 */
using System;
using System.Collections.Generic;

using dortelor.tech;

using ZendaTro;

using UnityEngine;

public static class TournamentUtil
{
    // The maximum tier rewards per tournament.
    public const int MAX_TIER_REWARDS = 6;

    // Tournament timer callback frequency
    public const float TIMER_REPEAT_FREQ = 1.0f;

    public const string LOC_CATEGORY = "Tournaments/";

    public const string UNKNOWN_INDICATOR = "--";

    public const float REWARD_PRESENTATION_DELAY = 0.6f;

    // Resource paths.
    public const string ART_PATH = "dortelor/eventart/";
    public const string PREFAB_PATH = "Dortelor/cups/";

    // Dialogs.
    public const string NO_EVENTS_DIALOG_NAME = "DialogEventsUnavailable";
    public const string CANNOT_PLAY_DIALOG_NAME = "DialogEventsCannotPlay";

    // Event scene.
    public const string SCENE_LOC_PREFIX = "EVENTS_";

    public static readonly Vector3 TROPHY_POSITION = new Vector3(0, -200.0f, 0);
    public static readonly Vector3 TROPHY_SCALE = new Vector3(25, 25, 25);

    public const int TROPHY_SHADER_RIBBON_MATERIAL_INDEX = 1;

    /// <summary>
    /// Parses a tier key: "3-5" gives 3 and 5 as Range_MinMax, "10+" gives 10 and 10 as Range_Min,
    /// and "2" gives 2 and 2 as Single. The dash is checked before the plus, and text that is not a
    /// number makes Convert.ToInt32 throw FormatException.
    /// </summary>
    public static TournamentTierType GetRewardTierNumbers(string rewardTierKey, out int minTier, out int maxTier)
    {
        int splitIndex = rewardTierKey.IndexOf("-");
        int plusIndex = rewardTierKey.IndexOf("+");

        var tierType = TournamentTierType.Single;

        if (splitIndex >= 0)
        {
            // Text before the dash is the minimum and text after it is the maximum; their order is
            // not checked, so "5-3" yields a minimum of 5 and a maximum of 3.
            minTier = Convert.ToInt32(rewardTierKey.Substring(0, splitIndex));
            maxTier = Convert.ToInt32(rewardTierKey.Substring(splitIndex + 1));
            tierType = TournamentTierType.Range_MinMax;
        }
        else if (plusIndex >= 0)
        {
            minTier = Convert.ToInt32(rewardTierKey.Substring(0, plusIndex));
            maxTier = minTier;
            tierType = TournamentTierType.Range_Min;
        }
        else
        {
            minTier = Convert.ToInt32(rewardTierKey);
            maxTier = minTier;
        }

        return tierType;
    }

    /// <summary>
    /// Turns a tier key into localized ordinals: "3-5" becomes the ordinals of 3 and 5 joined by "
    /// - ", and "10+" becomes the ordinal of 10 followed by " +"; an unmatched tier type returns
    /// null.
    /// </summary>
    public static string GetFormattedRewardTierNumbers(string rewardTierKey)
    {
        int minTier, maxTier;

        var tierType = TournamentUtil.GetRewardTierNumbers(rewardTierKey, out minTier, out maxTier);

        string formattedTier = null;
        switch (tierType)
        {
            case TournamentTierType.Single:
                formattedTier = minTier.OrdinalLocalized();
                break;
            case TournamentTierType.Range_MinMax:
                formattedTier = minTier.OrdinalLocalized() + " - " + maxTier.OrdinalLocalized();
                break;
            case TournamentTierType.Range_Min:
                formattedTier = minTier.OrdinalLocalized() + " +";
                break;
        }

        return formattedTier;
    }

    /// <summary>
    /// Formats the tournament's remaining time with TimeSpanFormatHelper.
    /// </summary>
    public static string GetModelTime(this ITournament tournament)
    {
        return TimeSpanFormatHelper.Format(tournament.TimeLeft);
    }

    public static bool GetIsFinished(this ITournament tournament)
    {
        return tournament.State == TournamentCompletionState.Finished;
    }

    /// <summary>
    /// InProgress, InProgress_DontCare and Finalizing count as taking part; any other state does
    /// not.
    /// </summary>
    public static bool GetIsUserInTournament(ITournament tournament)
    {
        return tournament.State == TournamentCompletionState.InProgress ||
               tournament.State == TournamentCompletionState.InProgress_DontCare ||
               tournament.State == TournamentCompletionState.Finalizing;
    }
    
    public static ColorData GetPrimaryColorDebug()
    {
        return new ColorData(1, 0, .5f);
    }

    public static ColorData GetSecondaryColorDebug()
    {
        return new ColorData(0, 1, 0);
    }

    /// <summary>
    /// Loads the prefab from PREFAB_PATH plus the model name, instantiates it at position, switches
    /// its animation component on or off, and tints the ribbon material of every mesh renderer,
    /// including inactive ones, with the two colours.
    /// </summary>
    public static GameObject CreateTrophy(string modelName, bool animEnabled, ColorData primary, ColorData secondary, Transform parent, Vector3 scale, Vector3 position)
    {
        var model = (GameObject)MonoBehaviour.Instantiate(Resources.Load(PREFAB_PATH + modelName), position, Quaternion.identity);
        model.animation.enabled = animEnabled;

        // A zero scale keeps the prefab's own scale.
        if (scale != Vector3.zero)
        {
            model.transform.localScale = scale;
        }

        // With worldPositionStays false, the instantiate position is kept as the local position,
        // so the position ends up relative to the parent.
        model.transform.SetParent(parent, false);

        var renderers = model.GetComponentsInChildren<MeshRenderer>(true);
        if (renderers != null)
        {
            foreach (var mr in renderers)
            {
                // Every renderer needs at least two materials, because the ribbon material sits at
                // index 1.
                Debug.Assert(mr.materials.Length > 1, "Not enough materials! " + mr.materials.Length);
                mr.materials[TROPHY_SHADER_RIBBON_MATERIAL_INDEX].SetColor("_PrimaryCol", primary.ToUnityColor());
                mr.materials[TROPHY_SHADER_RIBBON_MATERIAL_INDEX].SetColor("_SecondaryCol", secondary.ToUnityColor());
            }
        }

        return model;
    }

    /// <summary>
    /// Builds a dictionary of the tournaments named in TournamentList, looked up in TournamentDict,
    /// and splits it using the current server time and the upcoming start window; only the current
    /// list also takes the states argument.
    /// </summary>
    public static void GetTournaments(TournamentTuningData tuning, TournamentStates states,
        out List<TournamentStartData> current, out List<TournamentStartData> upcoming)
    {
        var serverTournamentList = new hhDictionary<string, TournamentData>();

        foreach (var name in tuning.TournamentList)
        {
            serverTournamentList.Add(name, tuning.TournamentDict[name]);
        }

        current = TournamentStartData.GetCurrentTournaments(serverTournamentList, ServerTime.UtcNow, tuning.UpcomingStartTimeWindow, states);
        upcoming = TournamentStartData.GetUpcomingTournaments(serverTournamentList, ServerTime.UtcNow, tuning.UpcomingStartTimeWindow);
    }

    /// <summary>
    /// Opens the tournament mode screen when any tournament exists and otherwise shows the
    /// no-tournaments dialog; the return value says which happened.
    /// </summary>
    public static bool TryGoToTournamentModeScreen(PreviousScreenBehaviour prevBehaviour = PreviousScreenBehaviour.Add)
    {
        var tMgr = TournamentManager.Instance();
        bool hasTournaments = tMgr.Tournaments.Length > 0;
        if (hasTournaments)
        {
            ScreenManager.Instance.GoToTournamentMode(tMgr, prevBehaviour);
        }
        else
        {
            ModalDialogManager.Instance.ShowNoTournamentsDialog();
        }
        return hasTournaments;
    }

    /// <summary>
    /// Refreshes first so the state switch sees current data, and sets the selection before
    /// navigating, since each navigation call receives only the manager.
    /// </summary>
    public static void SelectTournament(ITournamentManager tMgr, ITournament tournament)
    {
        tournament.Refresh();
        tMgr.SelectedTournament = tournament;
        switch (tournament.State)
        {
            // An available tournament is started first; if Start fails, the selection stays set
            // but no screen opens.
            case TournamentCompletionState.NotStarted_Available:
                bool success = tournament.Start();
                if (success)
                {
                    ScreenManager.Instance.GoToSelectedTournament(tMgr, PreviousScreenBehaviour.Add);
                }
                break;

            // Upcoming tournaments open their rewards screen instead.
            case TournamentCompletionState.NotStarted_Upcoming:
                ScreenManager.Instance.GoToSelectedTournamentRewards(tMgr, false);
                break;
            // Every other state opens the selected tournament's screen directly.
            default:
                ScreenManager.Instance.GoToSelectedTournament(tMgr, PreviousScreenBehaviour.Add);
                break;
        }
    }
}
