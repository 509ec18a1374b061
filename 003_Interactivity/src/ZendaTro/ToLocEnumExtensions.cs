/*
 * Turns game enum values into I2 localization terms under "ZendaTro/" by joining a fixed prefix
 * for each enum type with the member name. It can also print the term names an enum needs. Each
 * LocPrefix overload ignores its argument and returns a constant. ToLocString puts the prefix and
 * name together, and the Abbrev and Description variants add a fixed infix between them. All of
 * them then pass the result to Get.
 */
using System;

namespace ZendaTro
{
    public static class ToLocEnumExtensions
    {
        // This method is actually only use to *log* the translation csv entries that are *required*
        public static void Dump<T>(string prefix, int count)
        {
            // Treats each integer from 0 to count - 1 as a value of T. All plain names are printed
            // first, then all ABBREVIATION_ names. The caller supplies the prefix, not LocPrefix.
            // An integer with no matching member prints as its number.
            for (int i = 0; i < count; i++)
            {
                var val = (T)Enum.ToObject(typeof(T), i);
                Console.WriteLine(String.Format("EnumDump: {0}{1}", prefix, val.ToString()));
            }
            for (int i = 0; i < count; i++)
            {
                var val = (T)Enum.ToObject(typeof(T), i);
                Console.WriteLine(String.Format("EnumDump: {0}ABBREVIATION_{1}", prefix, val.ToString()));
            }
        }  

        /// <summary>
        /// Every term here is under "ZendaTro/". For example, CurrencyType member X gives
        /// "ZendaTro/CURRENCY_TYPE_X".
        /// </summary>
        public static string Get(string key)
        {
            return I2.Loc.LocalizationManager.GetTermTranslation("ZendaTro/" + key, false);
        }

        public static string LocPrefix(this CurrencyType type) {return "CURRENCY_TYPE_"; }
        /// <summary>
        /// Example: CurrencyType member X gives the term "CURRENCY_TYPE_X" before Get adds the
        /// category.
        /// </summary>
        public static string ToLocString(this CurrencyType type) {return Get(type.LocPrefix() + type.ToString()); }

        public static string LocPrefix(this RewardType type) { return "REWARD_TYPE_"; }
        public static string ToLocString(this RewardType type) { return Get(type.LocPrefix() + type.ToString()); }

        public static string LocPrefix(this PlayerRole type) { return "FE_PLAYERROLE_"; }
        public static string ToLocString(this PlayerRole type) { return Get(type.LocPrefix() + type.ToString()); }
        /// <summary>
        /// Example: PlayerRole member X gives "FE_PLAYERROLE_ABBREVIATION_X", matching the second
        /// loop of Dump when it is given that prefix.
        /// </summary>
        public static string ToLocString_AsAbbrev(this PlayerRole type) { return Get(type.LocPrefix() + "ABBREVIATION_" + type.ToString()); }

        public static string LocPrefix(this ItemRank type) { return "FE_ITEMRANK_"; }
        public static string ToLocString(this ItemRank type) { return Get(type.LocPrefix() + type.ToString()); }

        public static string LocPrefix(this SpecialAbilityTypes type) { return "FE_ABILITY_"; }
        public static string ToLocString(this SpecialAbilityTypes type) { return Get(type.LocPrefix() + type.ToString()); }
        /// <summary>
        /// Example: SpecialAbilityTypes member X gives "FE_ABILITY_DESCRIPTION_X".
        /// </summary>
        public static string ToLocString_AsDescription(this SpecialAbilityTypes type) { return Get(type.LocPrefix() + "DESCRIPTION_" + type.ToString()); }

        public static string LocPrefix(this SkillTypes type) { return "FE_PLAYERSKILL_"; }
        public static string ToLocString(this SkillTypes type) { return Get(type.LocPrefix() + type.ToString()); }
        /// <summary>
        /// Example: SkillTypes member X gives "FE_PLAYERSKILL_ABBREVIATION_X".
        /// </summary>
        public static string ToLocString_AsAbbrev(this SkillTypes type) { return Get(type.LocPrefix() + "ABBREVIATION_" + type.ToString()); }

        public static string LocPrefix(this MatchResult result) { return "FE_MATCHRESULT_"; }
        /// <summary>
        /// Example: MatchResult member X gives the term "FE_MATCHRESULT_X".
        /// </summary>
        public static string ToLocString(this MatchResult result) { return Get(result.LocPrefix() + result.ToString()); }

    }
}
