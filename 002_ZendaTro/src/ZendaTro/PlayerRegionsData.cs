/*
 * Declares a class with no fields or methods of its own.
 */
namespace ZendaTro
{
    public class PlayerRegionsData
    {
    }
}
