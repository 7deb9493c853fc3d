/*
 * Resolves a key to translated text by searching string tables in order and keeps the first result
 * that does not begin with "not_found:". If every table misses, the key is returned. It also sets
 * the active locale and chooses a locale by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace Strings
{
    public static class Strings
    {
        /// <summary>
        /// Initialized once when the type loads. "Main Menu" is searched before "Loading", so a key
        /// in both resolves from "Main Menu".
        /// </summary>
        public static readonly List<string> AllTables = GetAllTables();

        private static List<string> GetAllTables()
        {
            var tables = new List<string>();
            tables.Add("Main Menu");
            tables.Add("Loading");
            return tables;
        }
        public static void SetLanguage(Locale locale)
        {
            LocalizationSettings.SelectedLocale = locale;
        }

        public static string GetData(string key)
        {
            // There is no settings check here, so lookups go straight to the string database.
            string result = key;

            foreach (var table in AllTables)
            {
                var translated = LocalizationSettings.StringDatabase.GetLocalizedString(table, key);
                if (!translated.StartsWith("not_found:"))
                {
                    result = translated;
                    break;
                }
            }

            return result;
        }
        
        public static string GetData(string key, params object[] values)
        {
            // The translation serves as the format string, so its placeholders must match the
            // values supplied.
            return string.Format(GetData(key), values);
        }

        public static Locale GetLocale(int index)
        {
            // Indices outside the list, including negatives, return the first locale.
            if (index >= 0 && LocalizationSettings.AvailableLocales.Locales.Count > index)
            {
                return LocalizationSettings.AvailableLocales.Locales[index];
            }
            return LocalizationSettings.AvailableLocales.Locales[0];
        }
    }
}
