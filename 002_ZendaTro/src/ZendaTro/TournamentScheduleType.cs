/*
 * Schedule kinds of a tournament; only Recurring, value 0, is named.
 */
namespace ZendaTro
{
    public enum TournamentScheduleType
    {
        Recurring = 0,
    }
}
