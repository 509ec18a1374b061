/*
 * Six comparison operators, numbered 0 (EQUAL_TO) to 5 (LESS_THAN_OR_EQUAL_TO).
 */
namespace ZendaTro
{
    public enum ComparisonTypes
    {
        EQUAL_TO = 0,
        NOT_EQUAL_TO,
        GREATER_THAN,
        GREATER_THAN_OR_EQUAL_TO,
        LESS_THAN,
        LESS_THAN_OR_EQUAL_TO,
    }
}
