// Stand-in for I2 Localization's LocalizationManager (namespace I2.Loc): term lookup in the loaded language
// sources for the current language. As the library does, the global source is loaded from the resource
// "I2Languages" (here a CSV text asset in the library's export layout: Key[,Type][,Desc],<language>...)
// the first time the sources are used; the game merges its text bible updates into Sources itself.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        const string GlobalSourceName = "I2Languages";

        static List<LanguageSource> sources;
        static string currentLanguage = string.Empty;

        public static List<LanguageSource> Sources
        {
            get
            {
                if (sources == null)
                {
                    sources = new List<LanguageSource>();
                    TextAsset global = Resources.Load<TextAsset>(GlobalSourceName);
                    if (global != null)
                    {
                        LanguageSource source = new LanguageSource();
                        source.Import_CSV(null, global.text, eSpreadsheetUpdateMode.Replace, ',');
                        sources.Add(source);
                    }
                }
                return sources;
            }
        }

        /// <summary>Setting another language re-localizes every Localize component.</summary>
        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                if (currentLanguage != value)
                {
                    currentLanguage = value;
                    LocalizeAll();
                }
            }
        }

        /// <summary>The term's text in the current language; empty when no source has it.</summary>
        public static string GetTermTranslation(string Term, bool FixForRTL = true)
        {
            string translation;
            TryGetTermTranslation(Term, out translation);
            return translation;
        }

        public static bool TryGetTermTranslation(string Term, out string Translation)
        {
            Translation = string.Empty;
            if (string.IsNullOrEmpty(Term))
            {
                return false;
            }
            foreach (LanguageSource source in Sources)
            {
                if (source.TryGetTermTranslation(Term, currentLanguage, out Translation))
                {
                    return true;
                }
            }
            Translation = string.Empty;
            return false;
        }

        public static void LocalizeAll()
        {
            foreach (Localize localize in Object.FindObjectsOfType<Localize>())
            {
                localize.OnLocalize();
            }
        }
    }
}
