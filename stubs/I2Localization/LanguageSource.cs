// Stand-in for I2 Localization's LanguageSource (namespace I2.Loc): the terms and their translations per
// language, filled from CSV text (Import_CSV, the library's spreadsheet layout: the first row is
// Key[,Type][,Desc],<language>..., each further row a term and its translations; quoted fields may hold
// separators, doubled quotes and line breaks).
using System;
using System.Collections.Generic;
using System.Text;

namespace I2.Loc
{
    public class LanguageSource
    {
        readonly List<string> languages = new List<string>();
        readonly Dictionary<string, List<string>> terms = new Dictionary<string, List<string>>();

        /// <summary>
        /// Reads the CSV into this source. Replace drops the terms held before; Merge overwrites the
        /// translations the CSV gives and adds new terms and languages; AddNewTerms only adds terms not
        /// held yet; None changes nothing. With a Category, each key is read as Category/Key.
        /// Returns an error text, empty when the import worked.
        /// </summary>
        public string Import_CSV(string Category, string CSVstring, eSpreadsheetUpdateMode UpdateMode, char Separator)
        {
            if (UpdateMode == eSpreadsheetUpdateMode.None)
            {
                return string.Empty;
            }
            List<string[]> rows = ReadCSV(CSVstring ?? string.Empty, Separator);
            if (rows.Count == 0 || rows[0].Length == 0 || rows[0][0].Trim() != "Key")
            {
                return "Bad CSV format: the first row must start with Key";
            }

            string[] header = rows[0];
            int firstLanguage = 1;
            if (firstLanguage < header.Length && header[firstLanguage].Trim() == "Type")
            {
                firstLanguage++;
            }
            if (firstLanguage < header.Length && header[firstLanguage].Trim() == "Desc")
            {
                firstLanguage++;
            }

            if (UpdateMode == eSpreadsheetUpdateMode.Replace)
            {
                languages.Clear();
                terms.Clear();
            }

            int[] languageIndex = new int[header.Length];
            for (int column = firstLanguage; column < header.Length; column++)
            {
                string language = LanguageName(header[column]);
                int index = GetLanguageIndex(language);
                if (index < 0)
                {
                    languages.Add(language);
                    index = languages.Count - 1;
                    foreach (List<string> translations in terms.Values)
                    {
                        translations.Add(null);
                    }
                }
                languageIndex[column] = index;
            }

            for (int row = 1; row < rows.Count; row++)
            {
                string[] fields = rows[row];
                if (fields.Length == 0 || string.IsNullOrEmpty(fields[0].Trim()))
                {
                    continue;
                }
                string key = fields[0].Trim();
                if (!string.IsNullOrEmpty(Category))
                {
                    key = Category + "/" + key;
                }

                List<string> translations;
                if (terms.TryGetValue(key, out translations))
                {
                    if (UpdateMode == eSpreadsheetUpdateMode.AddNewTerms)
                    {
                        continue;
                    }
                }
                else
                {
                    translations = new List<string>();
                    for (int i = 0; i < languages.Count; i++)
                    {
                        translations.Add(null);
                    }
                    terms[key] = translations;
                }

                for (int column = firstLanguage; column < header.Length && column < fields.Length; column++)
                {
                    translations[languageIndex[column]] = fields[column];
                }
            }
            return string.Empty;
        }

        internal bool TryGetTermTranslation(string term, string language, out string translation)
        {
            translation = null;
            int index = GetLanguageIndex(language);
            List<string> translations;
            if (index < 0 || !terms.TryGetValue(term, out translations))
            {
                return false;
            }
            translation = translations[index];
            return !string.IsNullOrEmpty(translation);
        }

        int GetLanguageIndex(string language)
        {
            for (int i = 0; i < languages.Count; i++)
            {
                if (string.Equals(languages[i], language, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        // A header may carry the language code after the name, as in "English [en]".
        static string LanguageName(string header)
        {
            string name = header.Trim();
            int code = name.IndexOf(" [", StringComparison.Ordinal);
            return code > 0 && name.EndsWith("]", StringComparison.Ordinal) ? name.Substring(0, code) : name;
        }

        static List<string[]> ReadCSV(string text, char separator)
        {
            List<string[]> rows = new List<string[]>();
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"')
                    {
                        if (i + 1 < text.Length && text[i + 1] == '"')
                        {
                            field.Append('"');
                            i++;
                        }
                        else
                        {
                            quoted = false;
                        }
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == separator)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    fields.Add(field.ToString());
                    field.Clear();
                    rows.Add(fields.ToArray());
                    fields.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            if (field.Length > 0 || fields.Count > 0)
            {
                fields.Add(field.ToString());
                rows.Add(fields.ToArray());
            }
            return rows;
        }
    }
}
