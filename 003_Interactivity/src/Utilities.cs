/// <summary>
/// Small formatting helpers for the screens.
/// </summary>
public static class Utilities
{
    /// <summary>
    /// The number as a place: 1st, 2nd, 3rd, 4th ... 11th, 12th, 13th ... 21st, 22nd.
    /// </summary>
    public static string OrdinalLocalized(this int number)
    {
        int lastTwoDigits = number % 100;
        string suffix;
        if (lastTwoDigits >= 11 && lastTwoDigits <= 13)
        {
            suffix = "th";
        }
        else
        {
            switch (number % 10)
            {
                case 1: suffix = "st"; break;
                case 2: suffix = "nd"; break;
                case 3: suffix = "rd"; break;
                default: suffix = "th"; break;
            }
        }
        return number + suffix;
    }
}
