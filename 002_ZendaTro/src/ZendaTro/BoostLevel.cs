/*
 * Declares BoostLevel as an enum with no named members.
 */
namespace ZendaTro
{
    public enum BoostLevel
    {
    }
}
