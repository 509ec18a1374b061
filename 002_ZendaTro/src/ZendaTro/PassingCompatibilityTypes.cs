/*
 * Declares the PassingCompatibilityTypes enum, which names no values.
 */
namespace ZendaTro
{
    public enum PassingCompatibilityTypes
    {
    }
}
