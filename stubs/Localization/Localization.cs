// Stand-in for the Unity Localization package (UnityEngine.Localization, .Settings): string tables
// read from CSV files <AppDomain base directory>/StringTables/<table>.csv, header "key,fr,en" (one
// column a locale, the first being the default locale), quoted fields allowed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine.Localization
{
    // A locale column of the string tables, known by its code ("fr", "en").
    public class Locale
    {
        internal Locale(string code) => Code = code;
        internal string Code { get; }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    // The initialization finishes at once: the handle is valid and done.
    public struct AsyncOperationHandle<TObject>
    {
        public bool IsDone => true;
        public bool IsValid() => true;
    }
}

namespace UnityEngine.Localization.Settings
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
    }

    public class LocalizedStringDatabase
    {
        private readonly Dictionary<string, List<string[]>> m_Tables = new Dictionary<string, List<string[]>>();

        public string NoTranslationFoundMessage { get; set; } = "No translation found for '{key}' in {table.TableCollectionName}";

        // The entry of that key in the selected locale; a missing table, key or empty cell gives
        // NoTranslationFoundMessage.
        public string GetLocalizedString(string table, string key)
        {
            List<string[]> records = Load(table);
            int column = Array.IndexOf(Header(table), LocalizationSettings.SelectedLocale?.Code);
            string[] row = records.Skip(1).FirstOrDefault(r => r[0] == key);
            if (column > 0 && row != null && column < row.Length && row[column].Length > 0)
            {
                return row[column];
            }
            return NoTranslationFoundMessage.Replace("{key}", key).Replace("{table.TableCollectionName}", table);
        }

        internal string[] Header(string table) => Load(table).FirstOrDefault() ?? new string[0];

        // The table's records (header first), read once; none for a missing table.
        private List<string[]> Load(string table)
        {
            if (!m_Tables.TryGetValue(table, out List<string[]> records))
            {
                string path = Path.Combine(LocalizationSettings.TablesFolder, table + ".csv");
                records = File.Exists(path) ? ParseCsv(File.ReadAllText(path, Encoding.UTF8).Replace("\r\n", "\n")) : new List<string[]>();
                m_Tables[table] = records;
            }
            return records;
        }

        // Records of fields; a quoted field may hold commas, new lines and doubled quotes.
        private static List<string[]> ParseCsv(string text)
        {
            var records = new List<string[]>();
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : '\n';
                if (quoted && c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                {
                    field.Append(c);
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && (c == ',' || c == '\n'))
                {
                    fields.Add(field.ToString());
                    field.Clear();
                    if (c == '\n')
                    {
                        if (fields.Count > 1 || fields[0].Length > 0)
                        {
                            records.Add(fields.ToArray());
                        }
                        fields.Clear();
                    }
                }
                else
                {
                    field.Append(c);
                }
            }
            return records;
        }
    }

    public static class LocalizationSettings
    {
        private static LocalesProvider s_Locales;
        private static Locale s_Selected;

        internal static string TablesFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StringTables");

        public static bool HasSettings => Directory.Exists(TablesFolder);
        public static bool InitializeSynchronously { get; set; }
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();

        public static AsyncOperationHandle<LocalesProvider> InitializationOperation =>
            new AsyncOperationHandle<LocalesProvider>();

        // The locale columns of every table, in order of appearance.
        public static LocalesProvider AvailableLocales
        {
            get
            {
                if (s_Locales == null)
                {
                    s_Locales = new LocalesProvider();
                    if (HasSettings)
                    {
                        IEnumerable<string> tables = Directory.GetFiles(TablesFolder, "*.csv")
                            .OrderBy(p => p, StringComparer.Ordinal).Select(Path.GetFileNameWithoutExtension);
                        foreach (string code in tables.SelectMany(t => StringDatabase.Header(t).Skip(1)).Where(c => c.Length > 0).Distinct())
                        {
                            s_Locales.Locales.Add(new Locale(code));
                        }
                    }
                }
                return s_Locales;
            }
        }

        public static Locale SelectedLocale
        {
            get => s_Selected ?? AvailableLocales.Locales.FirstOrDefault();
            set => s_Selected = value;
        }
    }
}
