/*
 * Checks that the CreateNewTeam transform, run with the shipped tuning, fills a fresh game state
 * with linked team and user documents, five starters and starting currency. It also checks that
 * the transform is recorded for sending, and that the server's transaction check accepts that
 * result but rejects a tampered balance or an unknown method name. LoadTuning builds the tuning
 * once per test. NewTeam runs the transform into the GameStateData the caller passes in, so tests
 * read results straight from that object. Check then puts the send data through the server entry
 * point as a text stream. The last test drives the grab bag alone with a seeded random.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using ZendaTro;

// The game state library (002_ZendaTro): a new team made through the TransformManager with the
// tuning the client ships, and the server's check of that transaction (ExecTransaction).
public class ZendaTroTests
{
    /// <summary>
    /// Unity's Resources.Load takes a path relative to a Resources folder, without the file
    /// extension.
    /// </summary>
    const string TuningPath = "dortelor/tuning/SkyTuningCache/tuning_cache";

    /// <summary>
    /// Reads the shipped tuning_cache (a section name line, then that section's document on one
    /// line) and loads it the way the client loads the server's sections.
    /// </summary>
    static TuningData LoadTuning()
    {
        var asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(TuningPath);
        Assert.NotNull(asset);
        // Blank lines are dropped before pairing, so an empty line between a name and its document
        // cannot shift every later pair.
        string[] lines = asset.text.Split('\n').Where(line => line.Trim().Length > 0).ToArray();
        var sections = new JObject();
        for (int i = 0; i + 1 < lines.Length; i += 2)
        {
            // Trimming the name strips a leftover '\r' when the file has CRLF endings, because the
            // split is on '\n' only.
            sections[lines[i].Trim()] = JObject.Parse(lines[i + 1]);
        }
        var tuning = new TuningData();
        TuningData.LoadTuningDocs(tuning, sections);
        return tuning;
    }

    static TransformManager NewTeam(TuningData tuning, GameStateData state, bool giveCurrency = true)
    {
        var manager = new TransformManager();
        manager.Init(new TransformManager.InitParams { tuning = tuning, consumeIds = false });
        // The state is set before the transform runs, so CreateNewTeam writes into the caller's
        // object, which the tests inspect afterwards.
        manager.SetGameState(state);
        var createTeam = new TransformApi.CreateNewTeamParams
        {
            players = new GrabBagItemPool<PlayerType>(tuning.cardpacks.StarterPack.Dists.Players),
            doGiveCurrency = giveCurrency,
            privateCode = "private-code",
        };
        manager.DoTransform(TransformApi.CreateNewTeam, createTeam);
        return manager;
    }

    /// <summary>
    /// What the server answers for a transaction, read from a stream as a game server gets it.
    /// </summary>
    static JObject Check(TransactionData transaction, TuningData tuning)
    {
        // Going through JSON text and a UTF-8 stream makes the check see only what a server would
        // receive, not the client's in-memory objects.
        string sent = JsonConvert.SerializeObject(transaction, SerializerSettings.WriterSettings);
        var answer = new MemoryStream();
        using (var reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(sent))))
        {
            var writer = new StreamWriter(answer);
            ExecTransaction.AcceptCallback(reader, writer, tuning);
            // StreamWriter buffers its output, so without this flush the answer stream could still
            // be empty when it is parsed below.
            writer.Flush();
        }
        return JObject.Parse(Encoding.UTF8.GetString(answer.ToArray()));
    }

    [Fact]
    public void ANewTeamGetsItsIdUserTeamPlayersAndStartingCurrency()
    {
        TuningData tuning = LoadTuning();
        GameStateData state = GameStateData.CreateEmpty();
        NewTeam(tuning, state);

        TeamData team = state.GetDocument<TeamData>();
        UserData user = state.GetDocument<UserData>();
        Assert.NotNull(team);
        Assert.Equal(team._id, state._id);
        Assert.Equal(team._id, user.teamid);
        Assert.Equal("private-code", user.privateCode);
        Assert.Contains(team.name, tuning.teamnames.TeamNames);
        Assert.Contains(team.textureId, tuning.texturedb.textureIdList);
        // One transform on an empty state leaves the sequence at 1.
        Assert.Equal(1, state.sequence);

        // Five starters, the i-th in slot i with the starter pack's role, all from the player db.
        var roles = new[] { PlayerRole.KPR, PlayerRole.DEF, PlayerRole.MID, PlayerRole.MID, PlayerRole.FWD };
        Assert.Equal(5, team.lineup.players.Count);
        for (int i = 0; i < 5; i++)
        {
            PlayerData player = state.GetTransformPlayerData(null, team.lineup.players[i]);
            Assert.Equal(team._id, player.teamid);
            Assert.Equal((TeamSlotType)i, player.teamSlot);
            Assert.Equal(roles[i], player.role);
            Assert.Equal(ItemRank.Bronze, player.rank);
        }
        // A distinct count of five means no template id repeats among the starters.
        Assert.Equal(5, team.lineup.players.Select(id => state.GetTransformPlayerData(null, id).templateId).Distinct().Count());

        Assert.Equal(50, user.currency.balance[CurrencyType.Premium]);
        Assert.Equal(1000, user.currency.balance[CurrencyType.Standard]);
        Assert.Equal(10, user.GetEnergyByType(EnergyType.GameEnergy).GetEnergyMaxValue(tuning));
    }

    [Fact]
    public void ATeamMadeWithoutCurrencyStartsWithNone()
    {
        GameStateData state = GameStateData.CreateEmpty();
        NewTeam(LoadTuning(), state, giveCurrency: false);

        Assert.Empty(state.GetDocument<UserData>().currency.balance);
    }

    [Fact]
    public void TheTransformIsRecordedWithItsSequenceAndTheDocumentsItChanged()
    {
        GameStateData state = GameStateData.CreateEmpty();
        TransactionData sent = NewTeam(LoadTuning(), state).GenerateSendData();

        // Assert.Single fails unless there is exactly one transform, and it returns that
        // transform.
        GameStateTransform transform = Assert.Single(sent.Transforms);
        Assert.Equal("CreateNewTeam", transform.Method);
        Assert.Equal(1, transform.Sequence);
        // The ids the client made go with the transaction, for the server to use in the same order.
        Assert.Equal(7, sent.ApiParams.ids.Count);
        // Only the documents the transform touched are sent.
        Assert.Equal(state._id, sent.ResultState._id);
        Assert.NotNull(sent.ResultState.GetDocument<TeamData>());
        Assert.NotNull(sent.ResultState.GetDocument<UserData>());
        Assert.Null(sent.ResultState.GetDocument<DailyRewardState>());
    }

    [Fact]
    public void TheServerAcceptsTheNewTeamTransaction()
    {
        TuningData tuning = LoadTuning();
        GameStateData state = GameStateData.CreateEmpty();
        TransactionData sent = NewTeam(tuning, state).GenerateSendData();

        JObject answer = Check(sent, tuning);

        Assert.True((bool)answer["valid"], answer.ToString());
        Assert.Equal(state._id, (string)answer["teamid"]);
        Assert.Null(answer["error"]);
    }

    [Fact]
    public void TheServerRejectsAResultTheTransformDoesNotGive()
    {
        TuningData tuning = LoadTuning();
        GameStateData state = GameStateData.CreateEmpty();
        TransformManager manager = NewTeam(tuning, state);
        // The client claims more premium currency than a new team gets.
        state.GetDocument<UserData>().currency.balance[CurrencyType.Premium] = 5000;
        TransactionData sent = manager.GenerateSendData();

        JObject answer = Check(sent, tuning);

        Assert.False((bool)answer["valid"]);
        Assert.Contains("Premium", (string)answer["faildescription"]);
    }

    [Fact]
    public void TheServerRejectsATransformItDoesNotKnow()
    {
        TuningData tuning = LoadTuning();
        TransactionData sent = NewTeam(tuning, GameStateData.CreateEmpty()).GenerateSendData();
        // Only the method name is changed and the result state stays genuine, so the rejection can
        // only come from the unknown name.
        sent.Transforms[0].Method = "NoSuchTransform";

        JObject answer = Check(sent, tuning);

        Assert.False((bool)answer["valid"]);
    }

    [Fact]
    public void AStarterPackBagHandsOutExactlyItsCounts()
    {
        var bag = new GrabBag<PlayerType>();
        bag.AddItem(PlayerType.Fielder, ItemRank.Gold);
        bag.AddItem(PlayerType.Fielder, ItemRank.Bronze);
        bag.AddItem(PlayerType.Keeper, ItemRank.Silver);
        // The fixed seed makes the shuffle repeatable. The fielder check below sorts the two
        // fielders anyway, so it does not depend on the order they come out in.
        bag.ShuffleItems(new dortelor.tech.hhRandom(7));

        var fielders = new[] { bag.TakeItem(PlayerType.Fielder), bag.TakeItem(PlayerType.Fielder) };
        // OrderBy sorts by the enum's underlying value, so the expected Bronze-then-Gold order
        // rests on Bronze having the lower value.
        Assert.Equal(new[] { ItemRank.Bronze, ItemRank.Gold }, fielders.OrderBy(r => r));
        Assert.Equal(ItemRank.Silver, bag.TakeItem(PlayerType.Keeper));
        // The bag held a single Keeper, which is already taken, so another take throws. ThrowsAny
        // also accepts exception types derived from ArgumentOutOfRangeException.
        Assert.ThrowsAny<System.ArgumentOutOfRangeException>(() => bag.TakeItem(PlayerType.Keeper));
    }
}
