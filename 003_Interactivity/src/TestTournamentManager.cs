/*
 * Builds ten test tournaments once, in its constructor, and exposes them through Tournaments as
 * the same array on every read. Id and SelectedTournament are plain properties that callers set.
 */
using ClientInterfaces;
using ZendaTro;

/// <summary>
/// Class for testing with a list of tournaments.
/// </summary>
public class TestTournamentManager : IModel, ITournamentManager
{
    ITournament[] _Tournaments;

    public TestTournamentManager()
    {
        System.Collections.Generic.List<ITournament> tournaments = new System.Collections.Generic.List<ITournament>();
        // Ids run from "1" to "10" and titles from "Tournament 1" to "Tournament 10". Every entry
        // shares place 1, the same trophy model, banner, type, reward tier "1", Finished state and
        // 108 points. TimeLeft is the local time at construction.
        for (int i = 0; i < 10; i++)
        {
            TestTournament tournament = new TestTournament();
            tournament.Id = (i + 1).ToString();
            tournament.Title = "Tournament " + (i + 1);
            tournament.Place = 1;
            tournament.TrophyModelName = "CupGroup_TournamentMode_Cup";
            tournament.Type = TournamentType.UnlimitedMatches;
            tournament.TimeLeft = System.DateTime.Now;
            tournament.State = TournamentCompletionState.Finished;
            tournament.TotalPoints = 108;
            tournament.BannerName = "eventsBanner";
            tournament.RewardTierKey = "1";
            tournaments.Add(tournament);
        }
        _Tournaments = tournaments.ToArray();
    }

    #region ITournamentManager Members

    public string Id { get; set; }

    public ITournament SelectedTournament { get; set; }

    public ITournament[] Tournaments
    {
        get { return _Tournaments; }
    }

    #endregion
}
