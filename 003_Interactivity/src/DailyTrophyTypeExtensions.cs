using ZendaTro;

/// <summary>
/// Display names of the daily trophy types, as terms under "ZendaTro/" like the other enum names
/// (for example "ZendaTro/DAILY_TROPHY_TYPE_Pro").
/// </summary>
public static class DailyTrophyTypeExtensions
{
    public static string GetLocalizedName(this DailyTrophyType type)
    {
        return ToLocEnumExtensions.Get("DAILY_TROPHY_TYPE_" + type.ToString());
    }
}
