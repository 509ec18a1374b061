using System;

/// Provides a simple method alternative for parsing strings to enums.
/// Example usage -- var enumValue = theString.ToEnum<YourEnum>();
public static class StringToEnumValue
{
    /// Converts the string representation of an enum (i.e. YourEnum.ToString()) 
    /// to an instance of that enum with the value specified in the string representation.
    public static T ToEnum<T>(this string name)
    {
        return Convert<T>(name);
    }


    /// Converts the string representation of an enum (i.e. YourEnum.ToString()) 
    /// to an instance of that enum with the value specified in the string representation.
    public static T Convert<T>(string name)
    {
        // Enum.Parse is case-sensitive here; a null name throws ArgumentNullException, and a name
        // matching no member throws ArgumentException.
        return (T)Enum.Parse(typeof(T), name);
    }
}
