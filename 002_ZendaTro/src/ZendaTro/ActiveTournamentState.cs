/*
 * Tournament stages: NotStarted (0), Started, Finalizing, then Completed (3).
 */
namespace ZendaTro
{
    public enum ActiveTournamentState
    {
        NotStarted = 0,
        Started,
        Finalizing,
        Completed,
    }
}
