/*
 * Looks up translated text by key across a fixed, ordered list of string tables and returns the
 * first result that is not marked missing, or else the key itself. It also sets the active locale
 * and picks a locale by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace Strings
{
    public static class LocalizedString
    {
        /// <summary>
        /// Built once when the type loads. Order matters: "Loading" is searched first, so a key
        /// present in both tables resolves from it.
        /// </summary>
        public static readonly List<string> AllTables = GetAllTables();
        public const string NOT_FOUND_PREFIX = "_NF:";


        private static List<string> GetAllTables()
        {
            var tables = new List<string>();
            tables.Add("Loading");
            tables.Add("Main Menu");
            return tables;
        }
        public static void SetLanguage(Locale locale)
        {
            LocalizationSettings.SelectedLocale = locale;
        }

        public static string GetData(string key)
        {
            // With no localization settings the key comes back untranslated.
            if (!LocalizationSettings.HasSettings)
            {
                return key;
            }
                
            string result = key;

            foreach (var table in AllTables)
            {
                var translated = LocalizationSettings.StringDatabase.GetLocalizedString(table, key);
                // Results starting with NOT_FOUND_PREFIX count as missing, and the next table is
                // tried.
                if (!translated.StartsWith(NOT_FOUND_PREFIX))
                {
                    result = translated;
                    break;
                }
            }

            return result;
        }
        
        public static string GetData(string key, params object[] values)
        {
            // The resolved text is the format string, so "Hi {0}" with "Ann" gives "Hi Ann".
            // Placeholders beyond the supplied values throw FormatException.
            return string.Format(GetData(key), values);
        }

        public static Locale GetLocale(int index)
        {
            // A negative or too-large index falls back to the first locale; index 5 with three
            // locales returns locale 0. With no locales at all, indexing 0 throws.
            if (index >= 0 && LocalizationSettings.AvailableLocales.Locales.Count > index)
            {
                return LocalizationSettings.AvailableLocales.Locales[index];
            }
            return LocalizationSettings.AvailableLocales.Locales[0];
        }
    }
}
