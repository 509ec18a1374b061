/*
 * Declares Gender as an enum with no named members.
 */
namespace ZendaTro
{
    public enum Gender
    {
    }
}
