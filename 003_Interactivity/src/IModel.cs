/// <summary>
/// Declares the settable string Id inherited by the leaderboard and tournament interfaces.
/// </summary>
public interface IModel
{
  string Id { get; set; }
}
