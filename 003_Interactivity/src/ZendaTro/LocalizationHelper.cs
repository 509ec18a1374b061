/*
 * Builds I2 localization terms from keys and categories, and returns their translations.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;
using I2.Loc;

namespace ZendaTro
{
    public static class LocalizationHelper
    {
        /// <summary>
        /// Takes in key, replacement, returns localized value from key, iterates keys and replaces values (i.e. $S1 with Manchester City)
        /// </summary>
        public static string GetLocalizedValueFromKey(string key, Dictionary<string, string> keyReplacements, Dictionary<string, string> valueReplacements)
        {
            // Key replacements change the term name before lookup, and value replacements change
            // the translated text after it; either dictionary may be null to skip that step, and
            // replacements run in dictionary order.
            if(keyReplacements != null)
                foreach (var keyReplacement in keyReplacements)
                    key = key.Replace(keyReplacement.Key, keyReplacement.Value);
            var value = LocalizationManager.GetTermTranslation(key, false);
            if(valueReplacements != null)
                foreach (var valueReplacement in valueReplacements)
                    value = value.Replace(valueReplacement.Key, valueReplacement.Value);
            return value;
        }

        public static string PluralizeLocKey(this string loc_key, int count)
        {
            // Example: "ITEM_[PLURAL]" becomes "ITEM_SINGULAR" for a count of 1 and "ITEM_PLURAL"
            // for any other count, including 0.
            loc_key = loc_key.Replace("[PLURAL]", count == 1 ? "SINGULAR" : "PLURAL");
            return loc_key;
        }

        public static string Localize(this string id, string category)
        {
            // The term is looked up as category, a slash, then id.
            return I2.Loc.LocalizationManager.GetTermTranslation(category + "/"+ id, false);
        }

        public static string LocalizeWithCount(this string id, string category, int count)
        {
            // The id is made singular or plural before it is joined to the category.
            id = PluralizeLocKey(id, count);
            return I2.Loc.LocalizationManager.GetTermTranslation(category + "/" + id, false);
        }
    }
}
