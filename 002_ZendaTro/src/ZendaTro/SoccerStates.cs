/*
 * Declares the SoccerStates enum, which names no values.
 */
namespace ZendaTro
{
    public enum SoccerStates
    {
    }
}
