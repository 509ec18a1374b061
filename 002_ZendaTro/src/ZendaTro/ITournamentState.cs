/*
 * A tournament state exposes a read-only string UID.
 */
namespace ZendaTro
{
    public interface ITournamentState
    {
        string UID { get; }
    }
}
