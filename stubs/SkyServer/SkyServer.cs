// Stands in for the game's server, the backend that Sky.SkyClient and SkyApiSports talk to. A plain
// HTTP server on http://127.0.0.1:<port>/ (port from the first argument, default 5080) keeping
// installs, teams and events in memory. It serves the tuning the client ships
// (003_Interactivity/Resources/dortelor/tuning/SkyTuningCache/tuning_cache) and validates
// transactions with the project's own ZendaTro.ExecTransaction.
//
// Every request is a POST of a Sky.SkyRequest as JSON (InstallationID, SecretKey, TeamID, ...,
// Data); the handler is picked by the last part of the path (HiIAmNewHere, GetServerGameState,
// Matchmaking/FindOpponents, events/, ...). Replies are JSON objects with an Error field (0 for
// success) and ServerTime (unix seconds), which the client reads from any reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZendaTro;

public class SkyServer : IDisposable
{
    const string PrivateCodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
    const int LeaderboardTopSize = 10;
    const int LeaderboardNearSize = 5;
    static readonly TimeSpan EventsHoldTime = TimeSpan.FromSeconds(20);

    readonly HttpListener listener = new HttpListener();
    readonly object gate = new object();
    bool stopping;

    readonly Dictionary<string, string> installSecrets = new Dictionary<string, string>();
    readonly Dictionary<string, string> installTeams = new Dictionary<string, string>();
    readonly Dictionary<string, JObject> teamStates = new Dictionary<string, JObject>();
    readonly Dictionary<string, string> privateCodes = new Dictionary<string, string>();
    readonly List<JObject> events = new List<JObject>();

    readonly Dictionary<string, JObject> tuningSections = new Dictionary<string, JObject>();
    JObject tuningSignature;
    TuningData tuningData;

    public string Url { get; private set; }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        ManualResetEvent stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
        using (SkyServer server = Start(port))
        {
            Console.WriteLine("SkyServer listening on " + server.Url + " (Ctrl+C stops it)");
            stop.WaitOne();
        }
    }

    /// <summary>
    /// Loads the tuning and starts answering on http://127.0.0.1:port/ until disposed.
    /// </summary>
    public static SkyServer Start(int port)
    {
        SkyServer server = new SkyServer();
        server.LoadTuning(Path.Combine(FindRepoFolder(), "003_Interactivity", "Resources", "dortelor", "tuning", "SkyTuningCache"));
        server.Url = "http://127.0.0.1:" + port + "/";
        server.listener.Prefixes.Add(server.Url);
        server.listener.Start();
        new Thread(server.Listen) { IsBackground = true, Name = "SkyServer" }.Start();
        return server;
    }

    public void Dispose()
    {
        lock (gate)
        {
            stopping = true;
            Monitor.PulseAll(gate);
        }
        listener.Close();
    }

    /// <summary>
    /// Queues a server event (a LongLivedEventData as JSON, e.g. EventType "ThirdPartyReward") for
    /// a team; its next events poll receives it until the client acknowledges it.
    /// </summary>
    public void AddEvent(string teamID, JObject eventData)
    {
        lock (gate)
        {
            events.Add(new JObject
            {
                ["_id"] = Guid.NewGuid().ToString("N"),
                ["_rev"] = "1",
                ["Data"] = eventData,
                ["Time"] = UnixNow(),
                ["Owner"] = teamID
            });
            Monitor.PulseAll(gate);
        }
    }

    static string FindRepoFolder()
    {
        foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            for (DirectoryInfo folder = new DirectoryInfo(start); folder != null; folder = folder.Parent)
            {
                if (Directory.Exists(Path.Combine(folder.FullName, "003_Interactivity")))
                {
                    return folder.FullName;
                }
            }
        }
        throw new DirectoryNotFoundException("003_Interactivity not found above " + AppContext.BaseDirectory);
    }

    /// <summary>
    /// Reads tuning_cache (a section name line, then that section's document on one line, and so
    /// on), keeps the documents for the tuning requests and loads them into a TuningData for the
    /// transaction checks.
    /// </summary>
    void LoadTuning(string folder)
    {
        string path = Path.Combine(folder, "tuning_cache");
        if (!File.Exists(path))
        {
            path = Directory.GetFiles(folder, "tuning_cache.*").First();
        }
        byte[] bytes = File.ReadAllBytes(path);
        tuningSignature = new JObject
        {
            ["BaseSHA1"] = Convert.ToHexString(SHA1.HashData(bytes)).ToLowerInvariant(),
            ["DiffSHA1"] = string.Empty
        };

        string section = null;
        foreach (string line in Encoding.UTF8.GetString(bytes).Split('\n'))
        {
            string text = line.Trim();
            if (text.Length == 0)
            {
                continue;
            }
            if (section == null)
            {
                section = text;
            }
            else
            {
                tuningSections[section] = JObject.Parse(text);
                section = null;
            }
        }

        tuningData = new TuningData();
        foreach (KeyValuePair<string, JObject> pair in tuningSections)
        {
            if (TuningData.sections.ContainsKey(pair.Key))
            {
                TuningData.LoadTuningDoc(tuningData, new StringReader(pair.Value.ToString(Formatting.None)), pair.Key, TuningData.sections[pair.Key]);
            }
        }
        Console.WriteLine("SkyServer: tuning " + tuningSections.Count + " sections from " + path);
    }

    void Listen()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                // The listener was closed.
                return;
            }
            ThreadPool.QueueUserWorkItem(delegate { Answer(context); });
        }
    }

    void Answer(HttpListenerContext context)
    {
        int status = 200;
        JObject response;
        try
        {
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            JObject request = body.Trim().Length > 0 ? JObject.Parse(body) : new JObject();
            JObject data = request["Data"] as JObject ?? new JObject();
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Console.WriteLine("SkyServer: " + context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);

            lock (gate)
            {
                switch (name)
                {
                    case "HiIAmNewHere": response = HiIAmNewHere(); break;
                    case "GetAllTuningData": response = GetAllTuningData(); break;
                    case "GetTuningData": response = GetTuningData(data); break;
                    case "GetServerGameState": response = GetServerGameState(request); break;
                    case "SubmitTransaction": response = SubmitTransaction(request, data); break;
                    case "GetServerTime": response = Reply(); break;
                    case "events": response = Events(data); break;
                    case "FindOpponents": response = FindOpponents(data); break;
                    case "FindRandomTeams": response = FindRandomTeams(data); break;
                    case "FindRandomTeamByRating": response = FindRandomTeamByRating(data); break;
                    case "GetRewardTier": response = GetRewardTier(data); break;
                    case "GetLeaderboards": response = GetLeaderboards(data); break;
                    case "GetTournamentRankHistory": response = GetTournamentRankHistory(data); break;
                    case "AccountRecovery": response = AccountRecovery(request, data); break;
                    default:
                        status = 404;
                        response = Reply(404);
                        response["Message"] = "Unknown request " + path;
                        break;
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("SkyServer: " + e);
            status = 500;
            response = Reply(500);
            response["Message"] = e.Message;
        }

        response["ServerTime"] = UnixNow();
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(response.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (Exception)
        {
            // The client went away or the server was stopped.
        }
    }

    static double UnixNow()
    {
        return (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
    }

    static JObject Reply(int error = 0)
    {
        return new JObject { ["Error"] = error };
    }

    JObject HiIAmNewHere()
    {
        string installID = Guid.NewGuid().ToString("N");
        string secret = Guid.NewGuid().ToString("N");
        installSecrets[installID] = secret;
        JObject response = Reply();
        response["InstallDocID"] = installID;
        response["SecretKey"] = secret;
        return response;
    }

    /// <summary>
    /// The signature and each section's _id and _rev, which the client compares with its cache.
    /// </summary>
    JObject GetAllTuningData()
    {
        JObject sections = new JObject();
        foreach (KeyValuePair<string, JObject> pair in tuningSections)
        {
            sections[pair.Key] = new JObject { ["_id"] = pair.Value["_id"], ["_rev"] = pair.Value["_rev"] };
        }
        JObject response = Reply();
        response["Data"] = new JObject { ["TuningSignature"] = tuningSignature.DeepClone(), ["TuningSections"] = sections };
        return response;
    }

    /// <summary>
    /// The named sections' documents, each at the top of the reply under its name.
    /// </summary>
    JObject GetTuningData(JObject data)
    {
        JObject response = Reply();
        foreach (JToken section in (data["Sections"] as JArray) ?? new JArray())
        {
            JObject doc;
            if (tuningSections.TryGetValue((string)section, out doc))
            {
                response[(string)section] = doc.DeepClone();
            }
        }
        return response;
    }

    string TeamOfInstall(JObject request)
    {
        string teamID;
        installTeams.TryGetValue((string)request["InstallationID"] ?? string.Empty, out teamID);
        return teamID;
    }

    /// <summary>
    /// The state of the install's team; State is null when the install has no team yet.
    /// </summary>
    JObject GetServerGameState(JObject request)
    {
        string teamID = TeamOfInstall(request);
        JObject response = Reply();
        response["State"] = teamID != null ? teamStates[teamID].DeepClone() : null;
        return response;
    }

    /// <summary>
    /// Replays the transaction's transforms on the stored state (none for a new team) with
    /// ExecTransaction and compares the outcome with the client's state. A valid outcome is
    /// stored as the team's state and the install is linked to the team; the team gets a private
    /// code for account recovery on its first valid transaction.
    /// </summary>
    JObject SubmitTransaction(JObject request, JObject data)
    {
        JObject transaction = (JObject)data["Transaction"];
        string teamID = (string)data["TeamID"];
        JObject stored;
        if (teamID != null && teamStates.TryGetValue(teamID, out stored))
        {
            transaction["StartState"] = stored.DeepClone();
        }
        else
        {
            transaction.Remove("StartState");
        }

        JObject result;
        using (MemoryStream output = new MemoryStream())
        {
            using (StreamReader reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(transaction.ToString(Formatting.None)))))
            using (StreamWriter writer = new StreamWriter(output, new UTF8Encoding(false), 1024, true))
            {
                ExecTransaction.AcceptCallback(reader, writer, tuningData);
                writer.Flush();
            }
            result = JObject.Parse(Encoding.UTF8.GetString(output.ToArray()));
        }

        JObject response = Reply();
        response["TransactionID"] = transaction["id"];
        if (result["error"] != null)
        {
            response["Error"] = 1;
            response["Valid"] = false;
            response["Message"] = result["error"];
            return response;
        }

        bool valid = (bool)result["valid"];
        response["Valid"] = valid;
        if (!valid)
        {
            response["FailDescription"] = result["faildescription"];
            response[TransformApi.CompareResult.Key] = result[TransformApi.CompareResult.Key];
            return response;
        }

        teamID = teamID ?? (string)result["teamid"];
        string privateCode = privateCodes.FirstOrDefault(pair => pair.Value == teamID).Key ?? NewPrivateCode(teamID);
        JObject state = (JObject)result["state"];
        if (state["user"] is JObject user)
        {
            user["privateCode"] = privateCode;
        }
        teamStates[teamID] = state;
        string installID = (string)request["InstallationID"];
        if (!string.IsNullOrEmpty(installID))
        {
            installTeams[installID] = teamID;
        }
        response["PrivateCode"] = privateCode;
        return response;
    }

    string NewPrivateCode(string teamID)
    {
        string code;
        do
        {
            code = new string(Enumerable.Range(0, 8).Select(i => PrivateCodeLetters[Random.Shared.Next(PrivateCodeLetters.Length)]).ToArray());
        }
        while (privateCodes.ContainsKey(code));
        privateCodes[code] = teamID;
        return code;
    }

    /// <summary>
    /// The long-lived events request: drops the events the client acknowledged (Delete), then
    /// answers with the team's events, holding the request up to EventsHoldTime while there are
    /// none.
    /// </summary>
    JObject Events(JObject data)
    {
        string teamID = (string)data["TeamID"];
        foreach (JToken handled in (data["Delete"] as JArray) ?? new JArray())
        {
            events.RemoveAll(e => (string)e["Owner"] == teamID && (string)e["_id"] == (string)handled["ID"]);
        }

        DateTime until = DateTime.UtcNow + EventsHoldTime;
        while (!stopping && !events.Any(e => (string)e["Owner"] == teamID) && DateTime.UtcNow < until)
        {
            Monitor.Wait(gate, until - DateTime.UtcNow);
        }

        JObject response = Reply();
        response["Events"] = new JArray(events.Where(e => (string)e["Owner"] == teamID).Select(e => e.DeepClone()));
        return response;
    }

    /// <summary>
    /// The stored teams other than the asking one, in random order.
    /// </summary>
    List<JObject> OtherTeams(JObject data)
    {
        string teamID = (string)data["TeamID"];
        return teamStates.Where(pair => pair.Key != teamID).Select(pair => pair.Value).OrderBy(state => Random.Shared.Next()).ToList();
    }

    static int NumTeams(JObject data)
    {
        return data["NumTeams"] != null ? (int)data["NumTeams"] : 1;
    }

    /// <summary>
    /// Opponents as team templates (team look, record and lineup players), which the client
    /// expands into game states with its own tuning.
    /// </summary>
    JObject FindOpponents(JObject data)
    {
        JArray opponents = new JArray();
        foreach (JObject state in OtherTeams(data).Take(NumTeams(data)))
        {
            JObject team = state["team"] as JObject ?? new JObject();
            JObject lineup = new JObject();
            foreach (JToken playerID in (team.SelectToken("lineup.players") as JArray) ?? new JArray())
            {
                JObject player = state["players"]?[(string)playerID] as JObject ?? new JObject();
                // A value the stored state leaves out (a default, such as slot K or xp 0) is left
                // out here too.
                lineup[(string)playerID] = new JObject(new[] { "templateId", "teamSlot", "xp", "evolutionSnapshot" }
                    .Where(key => player[key] != null).Select(key => new JProperty(key, player[key])));
            }
            opponents.Add(new JObject
            {
                ["_id"] = state["_id"],
                ["name"] = team["name"],
                ["paletteId"] = team["paletteId"],
                ["textureId"] = team["textureId"],
                ["record"] = team["record"],
                ["lineup"] = lineup
            });
        }
        JObject response = Reply();
        response["Opponents"] = opponents;
        return response;
    }

    JObject FindRandomTeams(JObject data)
    {
        JObject response = Reply();
        response["TeamDocs"] = new JArray(OtherTeams(data).Take(NumTeams(data)).Select(state => state.DeepClone()));
        return response;
    }

    /// <summary>
    /// Teams whose rating (the project's TeamDataExtensions.CalculateTeamRating) is within Range
    /// of Rating.
    /// </summary>
    JObject FindRandomTeamByRating(JObject data)
    {
        int rating = (int)data["Rating"];
        int range = (int)data["Range"];
        JsonSerializer serializer = JsonSerializer.Create(SerializerSettings.ReaderSettings);
        List<JObject> teams = OtherTeams(data).Where(state =>
        {
            GameStateData gameState = state.ToObject<GameStateData>(serializer);
            TeamData team = gameState.GetDocument<TeamData>(null);
            return team != null && Math.Abs(team.CalculateTeamRating(gameState) - rating) <= range;
        }).Take(NumTeams(data)).ToList();
        JObject response = Reply();
        response["TeamDocs"] = new JArray(teams.Select(state => state.DeepClone()));
        return response;
    }

    /// <summary>
    /// The team's entry for a tournament instance (or its archived entry), found by UID under
    /// tournamentStates; null when the team is not in it. key is the tournament's key.
    /// </summary>
    static JObject TournamentEntry(JObject state, string tournamentUID, out string key)
    {
        key = null;
        JObject tournamentStates = state["tournamentStates"] as JObject;
        if (tournamentStates == null || string.IsNullOrEmpty(tournamentUID))
        {
            return null;
        }
        foreach (JProperty entry in ((tournamentStates["tournaments"] as JObject) ?? new JObject()).Properties())
        {
            JToken uid = entry.Value["UID"] ?? entry.Value.SelectToken("TournamentInstanceData.UID");
            if ((string)uid == tournamentUID)
            {
                key = entry.Name;
                return (JObject)entry.Value;
            }
        }
        return tournamentStates.SelectToken("archive.tournaments")?[tournamentUID] as JObject;
    }

    /// <summary>
    /// The teams in a tournament instance, most points first; a team's rank is its index + 1.
    /// </summary>
    List<KeyValuePair<string, JObject>> Standings(string tournamentUID)
    {
        List<KeyValuePair<string, JObject>> standings = new List<KeyValuePair<string, JObject>>();
        foreach (KeyValuePair<string, JObject> team in teamStates)
        {
            string key;
            JObject entry = TournamentEntry(team.Value, tournamentUID, out key);
            if (entry != null)
            {
                standings.Add(new KeyValuePair<string, JObject>(team.Key, entry));
            }
        }
        return standings.OrderByDescending(pair => (int?)pair.Value["Points"] ?? 0).ThenBy(pair => pair.Key, StringComparer.Ordinal).ToList();
    }

    /// <summary>
    /// The place-rewards tier (of the team's tournament snapshot) that holds the team's rank.
    /// </summary>
    JObject GetRewardTier(JObject data)
    {
        string teamID = (string)data["TeamID"];
        string tournamentUID = (string)data["TournamentUID"];
        JObject response = Reply();
        response["Available"] = false;

        JObject state;
        string key;
        if (teamID == null || !teamStates.TryGetValue(teamID, out state) || TournamentEntry(state, tournamentUID, out key) == null || key == null)
        {
            return response;
        }
        int rank = Standings(tournamentUID).FindIndex(pair => pair.Key == teamID) + 1;
        JObject placeRewards = state.SelectToken("tournamentStates.tournamentTuningSnapshots")?[key]?["PlaceRewards"] as JObject;
        foreach (JProperty tier in (placeRewards ?? new JObject()).Properties())
        {
            int min, max;
            TournamentTierType tierType = TournamentUtil.GetRewardTierNumbers(tier.Name, out min, out max);
            bool inTier = tierType == TournamentTierType.Single ? rank == min
                : tierType == TournamentTierType.Range_MinMax ? rank >= min && rank <= max
                : tierType == TournamentTierType.Range_Min && rank >= min;
            if (inTier)
            {
                response["Available"] = true;
                response["Tier"] = tier.Name;
                break;
            }
        }
        return response;
    }

    /// <summary>
    /// For each tournament instance asked for, a LeaderboardRankMap: the top rows and the rows
    /// around the asking team, keyed by rank.
    /// </summary>
    JObject GetLeaderboards(JObject data)
    {
        string teamID = (string)data["TeamID"];
        JObject response = Reply();
        foreach (JToken uid in (data["TournamentUIDs"] as JArray) ?? new JArray())
        {
            List<KeyValuePair<string, JObject>> standings = Standings((string)uid);
            JObject top = new JObject();
            JObject near = new JObject();
            int own = standings.FindIndex(pair => pair.Key == teamID);
            for (int i = 0; i < standings.Count; i++)
            {
                JObject row = new JObject
                {
                    ["_id"] = standings[i].Key,
                    ["name"] = teamStates[standings[i].Key].SelectToken("team.name"),
                    ["tracker"] = standings[i].Value["StatTracker"],
                    ["score"] = (double?)standings[i].Value["Points"] ?? 0
                };
                if (i < LeaderboardTopSize)
                {
                    top[(i + 1).ToString()] = row;
                }
                if (own >= 0 && Math.Abs(i - own) <= LeaderboardNearSize)
                {
                    near[(i + 1).ToString()] = row.DeepClone();
                }
            }
            response[(string)uid] = new JObject
            {
                ["top"] = top,
                ["near"] = near,
                ["leaderboard_size"] = standings.Count,
                ["request_size_near"] = LeaderboardNearSize * 2 + 1,
                ["request_size_top"] = LeaderboardTopSize
            };
        }
        return response;
    }

    /// <summary>
    /// The ranks of the asked teams in one tournament instance (SeasonID), keyed by team id;
    /// teams not in it are left out.
    /// </summary>
    JObject GetTournamentRankHistory(JObject data)
    {
        List<KeyValuePair<string, JObject>> standings = Standings((string)data["SeasonID"]);
        JObject ranks = new JObject();
        foreach (JToken teamID in (data["TeamIDs"] as JArray) ?? new JArray())
        {
            int index = standings.FindIndex(pair => pair.Key == (string)teamID);
            if (index >= 0)
            {
                ranks[(string)teamID] = index + 1;
            }
        }
        JObject response = Reply();
        response["Result"] = ranks;
        return response;
    }

    /// <summary>
    /// Finds the team by the private code the server gave it and links the asking install to it;
    /// an unknown code is refused with Error 1.
    /// </summary>
    JObject AccountRecovery(JObject request, JObject data)
    {
        string teamID;
        if (!privateCodes.TryGetValue(((string)data["IdentityKey"] ?? string.Empty).Trim().ToUpperInvariant(), out teamID))
        {
            JObject refused = Reply(1);
            refused["Message"] = "Unknown identity key";
            return refused;
        }
        string installID = (string)request["InstallationID"];
        if (!string.IsNullOrEmpty(installID))
        {
            installTeams[installID] = teamID;
        }
        JObject response = Reply();
        response["GameState"] = teamStates[teamID].DeepClone();
        return response;
    }
}
