/*
 * Wraps calls to the game server as coroutines. Each one sends a request through the scene's
 * SkyClient, waits on the returned tracker with WaitForTracker, then decodes the JSON reply for a
 * callback. A reply's Error field is 0 on success. Request failures are mapped from the tracker's
 * response code to an ErrorCode and broadcast through OnError. Each method decides whether a
 * failure also reaches its own callback, so callers cannot assume they will be called back.
 * SubmitTransaction also resends after server restarts and starts LongLivedConnection when a team
 * is created.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dalnevex.soccer;
using Sky;

/// <summary>
/// Holds a readiness flag for tuning data; this class never sets it.
/// </summary>
public class WaitOnTuning
{
    public WaitOnTuning()
    {
    }

    public bool tuningReady = false;
}

public static class SkyApiSports
{
    /// <summary>
    /// Seconds of summed frame time that WaitForTracker waits before it forces a tracker to finish.
    /// </summary>
    static int requestTimeOutLimit = 30;

    /// <summary>
    /// Cached after the first successful search, so later calls skip the scene lookup.
    /// </summary>
    static SkyClient skyClient = null;
    public static SkyClient GetSkyClient()
    {
        if (skyClient != null)
        {
            return skyClient;
        }

        // Searches the loaded scene on every call until a SkyClient is found; until then callers
        // receive null.
        skyClient = (SkyClient)UnityEngine.Object.FindObjectOfType(typeof(SkyClient));
        
        if (skyClient != null)
        {
            return skyClient;
        }

        Log("No Sky Client found!");
        return null;
    }

    /// <summary>
    /// Receives every broadcast error together with the response body, which may be null.
    /// </summary>
    public static Action<ErrorCode, JObject> OnError;
    public class ErrorData
    {
        public ErrorCode errorCode;
        public JObject data;

        public ErrorData(ErrorCode errorCode, JObject data)
        {
            this.errorCode = errorCode;
            this.data = data;
        }
    }        

    /// <summary>
    /// Count holds the number of codes and is not an error itself.
    /// </summary>
    public enum ErrorCode
    {
        Default = 0,
        Server = 1,
        ServerRestart = 2,
        ServiceUnavailable = 3,
        Sync = 4,
        Network = 5,
        TuningOutOfSync = 6,
        Count = 7
    }

    public static void HandleError(ErrorCode code, JObject response = null)
    {
        if (OnError != null)
        {
            OnError(code, response);
        }
    }

    /// <summary>
    /// Example: 502 maps to ServerRestart, while 404 or any other code not listed falls back to
    /// Default.
    /// </summary>
    static ErrorCode GetErrorCode(int code)
    {
        ErrorCode httpError = ErrorCode.Default;

        switch(code)
        {
            case 500:
                httpError = ErrorCode.Server;
                break;
            case 502:
                httpError = ErrorCode.ServerRestart;
                break;
            case 503:
                httpError = ErrorCode.ServiceUnavailable;
                break;
            case 800:
                httpError = ErrorCode.Sync;
                break;
            case 801:
                httpError = ErrorCode.Network;
                break;
            case 897:
                httpError = ErrorCode.TuningOutOfSync;
                break;
        }

        return httpError;
    }

    /// <summary>
    /// Maps the tracker's response code and passes the response body along to listeners.
    /// </summary>
    static void HandleError(SkyRequestTracker tracker)
    {
        if (OnError != null)
        {
            OnError(GetErrorCode(tracker.mResponseCode), tracker.mResponseNode);
        }
    }

    private static void Log(string line, string category = "")
    {
        Console.WriteLine(line);
        Debug.Log(line, category);
    }

    /// <summary>
    /// Yields until the tracker completes or the time limit is reached, wrapping the wait in a
    /// profile section.
    /// </summary>
    private static IEnumerator WaitForTracker(SkyRequestTracker tracker, string apiCall, bool logging = true)
    {
        dortelor.tech.Profile.StartProfile(apiCall);

        // Wall-clock milliseconds, used only to act once per elapsed second; the timeout itself is
        // measured in frame time.
        int start = System.Environment.TickCount;
        var timedout = false;
        var timer = 0f;

        while (!tracker.IsComplete() && !timedout)
        {
            var delta = System.Environment.TickCount - start;
            if (delta > 1000)
            {
                // Logs an exception if the tracker has no HTTP request after a second of waiting.
                if (tracker.mHttpRequest == null)
                {
                    Debug.LogException(new Exception("SkyRequestTracker " + tracker.GetHashCode() + " for " + apiCall + " is null"));
                }

                start = System.Environment.TickCount;
                if (!tracker.IsComplete() && logging)
                {
                    Log(tracker.GetHashCode() + " " + start / 1000 + " Profile: Waiting on tracker.IsComplete " + apiCall, "tracker");
                }

                // The limit is checked only on these once-per-second ticks, so it fires at the
                // first tick after timer passes 30.
                if (timer > requestTimeOutLimit)
                {
                    timedout = true;
                    // The tracker is handed nulls to end the request; the timedout flag then ends
                    // the loop in any case.
                    tracker.RequestComplete(null, null);
                }
            }
            yield return new WaitForEndOfFrame();
            // Adds the frame time after each end-of-frame yield.
            timer += Time.deltaTime;
        }

        if (logging)
        {
            Log(tracker.GetHashCode() + " " + start / 1000 + " Completed " + apiCall, "tracker");
        }

        dortelor.tech.Profile.EndProfile();
    }

    public static IEnumerator GetServerGameState(Action<int, JObject> scriptCallback)
    {
        Dictionary<string, System.Object> requestData = new Dictionary<string, object>();

        string apiCall = SkyConfig.apiPath + "GetServerGameState";
        var tracker = GetSkyClient().SendRequest(apiCall, requestData);

        yield return CoroutineManager.StartCoroutine(WaitForTracker(tracker, apiCall));

        // A failed request reports 1 to the callback in place of a server Error value.
        int DEFAULT_ERROR = 1;
        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            // The cast expects Error to be present and integral.
            int iError = (int)((long)response["Error"]);
            // Null when State is missing or is not an object.
            JObject stateObject = response["State"] as JObject;
            
            // Callback
            if (scriptCallback != null)
            {
                scriptCallback(iError, stateObject);
            }
        }
        else
        {
            // Callback a default error
            if (scriptCallback != null)
            {
                scriptCallback(DEFAULT_ERROR, null);
            }

            // Inform others
            HandleError(tracker);
        }
    }

    /// <summary>
    /// True only when the response's Type equals "Upgrade"; a missing Type reads as an empty string
    /// and gives false.
    /// </summary>
    public static bool IsResponseForceUpgrade(ErrorCode errorCode, JObject response)
    {
        string type = response.get<string>("Type", string.Empty);
        return type == "Upgrade";
    }

    public static IEnumerator GetAllTuningData(bool sessionStart, Action<int, JObject, ForceUpgradeData> scriptCallback)
    {
        Dictionary<string, System.Object> requestData = new Dictionary<string, object>();
        requestData["SessionStart"] = sessionStart;

        string apiCall = SkyConfig.apiPath + "GetAllTuningData";
        var tracker = GetSkyClient().SendRequest(apiCall, requestData);

        yield return CoroutineManager.StartCoroutine(WaitForTracker(tracker, apiCall));

        int DEFAULT_ERROR = 1;
        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            int iError = (int)((long)response["Error"]);
            JObject sections = null;
            if (iError == 0)
            {
                // The tuning signature is read and compared only at session start.
                if (sessionStart)
                {
                    JObject signature = (JObject)response["Data"]["TuningSignature"];
                    if (TuningCache.Instance.tuningSignature != signature)
                    {
                        TuningCache.Instance.UpdateTuningSignature(signature);
                    }
                }

                // Sections stay null unless Error is 0.
                sections = response["Data"]["TuningSections"] as JObject;
            }

            // Callback
            if (scriptCallback != null)
            {
                scriptCallback(iError, sections, null);
            }
        }
        else if (scriptCallback != null && tracker.mResponseNode != null)
        {
            // Callback a default error
            bool forceUpgrade = IsResponseForceUpgrade(GetErrorCode(tracker.mResponseCode), tracker.mResponseNode);
            // For a forced upgrade, the callback gets upgrade data with defaults for a missing
            // Message or Link, and OnError is not raised.
            if (forceUpgrade)
            {
                ForceUpgradeData upgrade = new ForceUpgradeData() {
                    message = tracker.mResponseNode.get<string>("Message", "Please upgrade to continue playing."),
                    link = tracker.mResponseNode.get<string>("Link", "http://www.game-studio.example"),
                };

                scriptCallback(DEFAULT_ERROR, null, upgrade);
            }
            else
            {                    
                scriptCallback(DEFAULT_ERROR, null, null);

                // Inform others
                HandleError(tracker);
            }
        }
        else
        {
            // Callback a default error
            if (scriptCallback != null)
            {
                // Reached when the request failed with no body, or when there is no callback.
                scriptCallback(DEFAULT_ERROR, null, null);
            }

            // Inform others
            HandleError(tracker);
        }
    }
    
    public static IEnumerator GetTuningData(bool sessionStart, List<string> sections, Action<int> scriptCallback)
    {
        Dictionary<string, System.Object> requestData = new Dictionary<string, object>();
        requestData["SessionStart"] = sessionStart;
        requestData["Sections"] = sections;

        string apiCall = SkyConfig.apiPath + "GetTuningData";
        var tracker = GetSkyClient().SendRequest(apiCall, requestData);
        // Bootstrap events record how long this request and the document load take.
        MainBootstrap.StartEvent(apiCall);

        yield return CoroutineManager.StartCoroutine(WaitForTracker(tracker, apiCall));

        MainBootstrap.EndEvent(apiCall);

        // On failure the callback is never called; only OnError listeners hear about it.
        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            int iError = (int)((long)response["Error"]);
            if (iError == 0)
            {
                MainBootstrap.StartEvent("LoadTuningDocs");
                // Documents are loaded before the callback runs, so the callback sees the new
                // tuning.
                TuningCache.Instance.LoadTuningDocs(response);
                MainBootstrap.EndEvent("LoadTuningDocs");
            }

            // Callback
            if (scriptCallback != null)
            {
                scriptCallback(iError);
            }
        }
        else
        {
            // Inform others
            HandleError(tracker);
        }
    }

    public static IEnumerator FindRandomTeamByRating(int rating, int range, int numteams, Action<int, List<ZendaTro.GameStateData>> scriptCallback)
    {
        Dictionary<string, System.Object> requestData = new Dictionary<string, System.Object>();
        requestData["Rating"] = rating;
        requestData["Range"] = range;
        requestData["NumTeams"] = numteams;

        // Identifies the requesting team and its data version to the server.
        requestData["TeamID"] = GameStateManager.Instance.GetLocalTeamId();
        requestData["DataVersion"] = GameStateManager.Instance.GetDataVersion();  

        string apiCall = SkyConfig.apiPath + "FindRandomTeamByRating";
        var tracker = GetSkyClient().SendRequest(apiCall, requestData, useDepreciatedPost:true);

        yield return CoroutineManager.StartCoroutine(WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            int iError = (int)((long)response["Error"]);
            List<ZendaTro.GameStateData> teams = null;

            if (iError == 0)
            {
                // Teams are decoded only when Error is 0; otherwise the callback gets null.
                teams = response["TeamDocs"].ToObject<List<ZendaTro.GameStateData>>();
                Debug.LogWarning(tracker.GetHashCode() + " teams.Count=" + teams.Count, "tracker");

            }

            if (scriptCallback != null)
            {
                scriptCallback(iError, teams);
            }
        }
        else
        {
            // Inform others
            HandleError(tracker);
        }
    }

    public static IEnumerator FindRandomTeams(int numTeams, Action<int, List<ZendaTro.GameStateData>> scriptCallback)
    {
        Dictionary<string, System.Object> requestData = new Dictionary<string, object>();
        requestData["NumTeams"] = numTeams;

        requestData["TeamID"] = GameStateManager.Instance.GetLocalTeamId();
        requestData["DataVersion"] = GameStateManager.Instance.GetDataVersion();  

        string apiCall = SkyConfig.apiPath + "FindRandomTeams";
        var tracker = GetSkyClient().SendRequest(apiCall, requestData, useDepreciatedPost:true);

        yield return CoroutineManager.StartCoroutine(WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            int iError = (int)((long)response["Error"]);
            List<ZendaTro.GameStateData> teams = null;

            if (iError == 0)
            {
                teams = response["TeamDocs"].ToObject<List<ZendaTro.GameStateData>>();
            }

            if (scriptCallback != null)
            {
                scriptCallback(iError, teams);
            }
        }
        else
        {
            // Inform others
            HandleError(tracker);
        }
    }

    public static IEnumerator FindOpponents(string TeamID, int numTeams, ZendaTro.GameType GameType, string TournamentUID, Action<int, List<ZendaTro.GameStateData>> scriptCallback)
    {
        Dictionary<string, System.Object> requestData = new Dictionary<string, System.Object>();
        requestData["DataVersion"] = 8;
        requestData["TeamID"] = TeamID;
        requestData["GameType"] = GameType;
        requestData["TournamentUID"] = TournamentUID;
        requestData["NumTeams"] = numTeams;

        string apiCall = SkyConfig.apiPath + "Matchmaking/FindOpponents";
        var tracker = GetSkyClient().SendRequest(apiCall, requestData, useDepreciatedPost:true);

        yield return CoroutineManager.StartCoroutine(WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            int iError = (int)((long)response["Error"]);

            // Always non-null; it stays empty when Error is not 0.
            List<ZendaTro.GameStateData> opponentList = new List<ZendaTro.GameStateData>();

            if (iError == 0)
            {
                JsonSerializer serializer = JsonSerializer.Create(ZendaTro.SerializerSettings.ReaderSettings);

                JToken opponents = response["Opponents"];

                foreach (JToken opponent in opponents)
                {
                    ZendaTro.TeamTemplate template = opponent.ToObject<ZendaTro.TeamTemplate>(serializer);

                    // Each opponent template is turned into a full game state using the current
                    // tuning.
                    ZendaTro.GameStateData gs = template.CreateGameState(GameStateManager.Instance.tuning);
                    opponentList.Add(gs);
                }
            }

            if (scriptCallback != null)
            {
                scriptCallback(iError, opponentList);
            }
        }
        else
        {
            // Inform others
            HandleError(tracker);
        }
    }

    public static IEnumerator GetRewardTier(string teamID, string tournamentID, Action<int, JObject> scriptCallback)
    {
        Dictionary<string, System.Object> requestData = new Dictionary<string, System.Object>();
        requestData["TeamID"] = teamID;
        requestData["TournamentUID"] = tournamentID;

        string apiCall = SkyConfig.apiPath + "Tournament/GetRewardTier";
        var tracker = GetSkyClient().SendRequest(apiCall, requestData, useDepreciatedPost:true);

        yield return CoroutineManager.StartCoroutine(WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            var iError = (int)(long)response["Error"];

            if (scriptCallback != null)
            {
                // The whole response goes to the callback so the caller can read the tier fields
                // itself.
                scriptCallback(iError, response);
            }
        }
        else
        {
            // Inform others
            HandleError(tracker);
        }
    }

    public static IEnumerator GetTournamentLeaderboard(string teamID, string tournamentID, Action<int, ZendaTro.LeaderboardRankMap> scriptCallback)
    {
        Dictionary<string, System.Object> requestData = new Dictionary<string, System.Object>();
        requestData["TeamID"] = teamID;

        // The endpoint takes a list of tournament ids; this method asks for one.
        List<string> tournamentList = new List<string> { tournamentID };
        requestData["TournamentUIDs"] = tournamentList;

        string apiCall = SkyConfig.apiPath + "Tournament/GetLeaderboards";
        var tracker = GetSkyClient().SendRequest(apiCall, requestData, useDepreciatedPost:true);

        yield return CoroutineManager.StartCoroutine(WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            int iError = (int)((long)response["Error"]);
            ZendaTro.LeaderboardRankMap rankMap = null;

            if (iError == 0)
            {
                JsonSerializer serializer = JsonSerializer.Create(SkySerializer.ReaderSettings);

                // The leaderboard is keyed by the tournament id in the reply.
                JToken data = response.get(tournamentID);

                if (data != null)
                {
                    rankMap = data.ToObject<ZendaTro.LeaderboardRankMap>(serializer);
                }

                // A missing or null map turns a successful reply into error 1, so a zero result
                // always comes with a map.
                if (rankMap == null)
                {
                    iError = 1;
                }
            }

            if (scriptCallback != null)
            {
                scriptCallback(iError, rankMap);
            }
        }
        else
        {
            // Inform others
            HandleError(tracker);
        }
    }

    public static IEnumerator GetTournamentRank(List<string> teamIDs, string seasonID, Action<int, string, Dictionary<string, int>> scriptCallback)
    {

        Dictionary<string, System.Object> requestData = new Dictionary<string, System.Object>();
        requestData["TeamIDs"] = teamIDs;
        requestData["SeasonID"] = seasonID;

        string apiCall = SkyConfig.apiPath + "Tournament/GetTournamentRankHistory";
        var tracker = GetSkyClient().SendRequest(apiCall, requestData, useDepreciatedPost:true);

        yield return CoroutineManager.StartCoroutine(WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            int iError = (int)((long)response["Error"]);
            Dictionary<string, int> ranks = null;

            if (iError == 0)
            {
                // Result is read as a map from team id to an integer rank.
                ranks = ((JObject)response["Result"]).ToObject<Dictionary<string, int>>();
            }

            if (scriptCallback != null)
            {
                scriptCallback(iError, seasonID, ranks);
            }
        }
        else
        {
            // Inform others
            HandleError(tracker);
        }
    }

    public static IEnumerator SubmitTransaction(string postReason, ZendaTro.TransactionData transaction,  Action<JObject> scriptCallback, int attemptCount)
    {            
        // ResultState is needed because its _id is sent as TeamID.
        if (transaction.ResultState == null)
        {
            throw new System.ArgumentNullException("transaction.ResultState");
        }

        SkyApiSports.Log("Sending Transaction to TransformEngine");

        Dictionary<string, System.Object> requestData = new Dictionary<string, System.Object>();
        requestData["Transaction"] = transaction;
        requestData["TeamID"] = transaction.ResultState._id;
        requestData["PostReason"] = postReason;

        // The same flag is used for any resend below.
        bool sendAsync = false;

        string apiCall = SkyConfig.apiPath + "SubmitTransaction";
        var tracker = GetSkyClient().SendRequest(apiCall, requestData, null, true, sendAsync);

        yield return CoroutineManager.StartCoroutine(WaitForTracker(tracker, apiCall));

        // Runs after each attempt and returns whether the request succeeded. Only on success does
        // it apply the reply and call the callback.
        Func<bool> onRequestComplete = () =>
        {
            var readyForResponseProcessing = tracker.mIsSuccess;

            if (tracker.mIsSuccess)
            {
                SkyApiSports.Log(tracker.mResponse);

                JObject response = tracker.mResponseNode;

                int iError = (int)((long)response["Error"]);
                // Valid is read only when Error is 0.
                bool valid = iError == 0 ? (bool)response["Valid"] : false;
                if (iError == 0 && valid)
                {
                    JToken privateCode = response.get("PrivateCode");
                    if (privateCode != null)
                    {
                        GameStateManager.Instance.UpdateTeamPrivateCode(privateCode.ToString());
                    }

                    // Stops at the first CreateNewTeam transform, so LongLivedConnection starts at
                    // most once per submit.
                    foreach (ZendaTro.GameStateTransform gst in transaction.Transforms)
                    {
                        if (gst.Method == "CreateNewTeam")
                        {
                            // start long connection
                            LongLivedConnection.Start();
                            break;
                        }
                    }
                }
                else
                {
                    // An error or an invalid result is broadcast as Sync, and the callback still
                    // receives the response.
                    SkyApiSports.HandleError(ErrorCode.Sync, response);
                }

                // Callback
                if (scriptCallback != null)
                {
                    scriptCallback(response);
                }
            }

            return readyForResponseProcessing;
        };

        //check for server issues and resubmit the transaction
        while (!onRequestComplete())
        {
            //check the error state
            if (attemptCount <= 3 && GetErrorCode(tracker.mResponseCode) == ErrorCode.ServerRestart)
            {
                // Example: called with attemptCount 0, ServerRestart replies are retried at counts
                // 0 through 3, giving up to four resends with 10-second waits. Any other failure,
                // or a fifth restart, raises OnError once and ends without calling the callback.
                attemptCount++;

                SkyApiSports.Log(string.Format("SendToServer:[{0,4}] ServerRestart.  Waiting {1} Seconds.", Time.frameCount, 10.0f));
                yield return new WaitForSeconds(10.0f);

                SkyApiSports.Log(string.Format("SendToServer:[{0,4}] ServerRestart.  Retrying.", Time.frameCount));

                // The same tracker is reset and sent again, so the next check reads the new
                // result.
                tracker.ResetSendState();
                GetSkyClient().SendRequest(tracker, sendAsync);
                yield return CoroutineManager.StartCoroutine(WaitForTracker(tracker, apiCall));
            }
            else
            {
                HandleError(tracker);
                break;
            }
        }
    }

    public static IEnumerator AccountRecovery(ZendaTro.UserIdentityType identityType, string identityKey, Action<int, ZendaTro.GameStateData> scriptCallback)
    {
        SkyApiSports.Log("Attempting account recovery");

        Dictionary<string, System.Object> requestData = new Dictionary<string, System.Object>();
        requestData["IdentityType"] = identityType;
        requestData["IdentityKey"] = identityKey;

        string apiCall = SkyConfig.apiPath + "AccountRecovery";
        var tracker = GetSkyClient().SendRequest(apiCall, requestData, useDepreciatedPost:true);

        yield return CoroutineManager.StartCoroutine(WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            int iError = (int)((long)response["Error"]);
            ZendaTro.GameStateData gameState = null;

            if (iError == 0)
            {
                JObject stateObject = response["GameState"] as JObject;

                JsonSerializer serializer = JsonSerializer.Create(SkySerializer.ReaderSettings);
                // Null when GameState is missing or is not an object.
                gameState = stateObject != null ? stateObject.ToObject<ZendaTro.GameStateData>(serializer) : null;
            }

            if (scriptCallback != null)
            {
                scriptCallback(iError, gameState);
            }
        }
        else
        {
            if (scriptCallback != null)
            {
                // A failed request reports 500 to the callback, and OnError is also raised.
                scriptCallback(500, null);  // Internal Server Error
            }

            // Inform others
            HandleError(tracker);
        }
    }

    internal static IEnumerator SyncTimeWithServer(Action<int> scriptCallback)
    {
        Dictionary<string, System.Object> requestData = new Dictionary<string, System.Object>();

        string apiCall = SkyConfig.apiPath + "GetServerTime";
        var tracker = GetSkyClient().SendRequest(apiCall, requestData, useDepreciatedPost:true);

        yield return CoroutineManager.StartCoroutine(WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            if (scriptCallback != null)
            {
                // A missing Error field counts as 0.
                scriptCallback(tracker.mResponseNode.get<int>("Error", 0));
            }
        }
        else
        {
            if (scriptCallback != null)
            {
                // A failed request reports 1 and, unlike the other calls, raises no OnError.
                scriptCallback(1);
            }
        }
    }
}
