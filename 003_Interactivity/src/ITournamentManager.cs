/// <summary>
/// Declares a model holding all tournaments and a settable selected one.
/// </summary>
public interface ITournamentManager : IModel
{
  ITournament SelectedTournament { get; set; }
  ITournament[] Tournaments { get; }
}
