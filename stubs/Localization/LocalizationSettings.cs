// Stand-in for Unity Localization's settings, locales and string tables (no Unity here). Data is
// read lazily from the "Localization" folder beside the program:
//   locales.txt   one locale a line, "code" or "code Display Name"; the first is selected at start
//                 (no file: a single "en" locale);
//   <Table>.json  one string table: {"en": {"key": "text"}, "es": {"key": "texto"}}.
// A key missing in the selected locale falls back to the first locale's text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier
    {
        public LocaleIdentifier(string code)
        {
            Code = code;
        }

        public string Code { get; }

        public static implicit operator LocaleIdentifier(string code) => new LocaleIdentifier(code);

        public override string ToString() => Code;
    }

    public class Locale : ScriptableObject
    {
        public LocaleIdentifier Identifier { get; internal set; }
        public string LocaleName { get; internal set; }

        public override string ToString() => LocaleName;
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>Loading here is immediate, so the handle is done from the start; a coroutine yielding it goes on at once.</summary>
    public struct AsyncOperationHandle : IEnumerator
    {
        public object Current => null;
        public bool MoveNext() => false;
        public void Reset() { }
    }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();

        public Locale GetLocale(LocaleIdentifier id) => Locales.FirstOrDefault(l => l.Identifier.Code == id.Code);
    }

    public static class LocalizationSettings
    {
        private static LocalesProvider locales;
        private static Locale selected;
        private static readonly Dictionary<string, Dictionary<string, Dictionary<string, string>>> tables
            = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

        static LocalizationSettings() => Host.OnReset(() =>
        {
            locales = null;
            selected = null;
            tables.Clear();
            SelectedLocaleChanged = null;
        });

        internal static string Folder => Path.Combine(AppContext.BaseDirectory, "Localization");

        public static event Action<Locale> SelectedLocaleChanged;

        public static AsyncOperationHandle InitializationOperation => default;

        public static LocalesProvider AvailableLocales
        {
            get
            {
                if (locales == null)
                {
                    locales = new LocalesProvider();
                    string file = Path.Combine(Folder, "locales.txt");
                    string[] lines = File.Exists(file) ? File.ReadAllLines(file) : new[] { "en English" };
                    foreach (string line in lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
                    {
                        string[] parts = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                        var locale = ScriptableObject.CreateInstance<Locale>();
                        locale.Identifier = parts[0];
                        locale.LocaleName = parts.Length > 1 ? $"{parts[1].Trim()} ({parts[0]})" : parts[0];
                        locale.name = locale.LocaleName;
                        locales.Locales.Add(locale);
                    }
                }
                return locales;
            }
        }

        public static Locale SelectedLocale
        {
            get => selected ??= AvailableLocales.Locales.FirstOrDefault();
            set
            {
                if (value == SelectedLocale) return;
                selected = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }

        /// <summary>The entry's text in the selected locale (else the first locale), or null when the table has none.</summary>
        internal static string GetEntry(string table, string key)
        {
            if (!tables.TryGetValue(table, out var byLocale))
            {
                byLocale = new Dictionary<string, Dictionary<string, string>>();
                string file = Path.Combine(Folder, table + ".json");
                if (File.Exists(file))
                    byLocale = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file));
                else
                    Debug.LogWarning($"[Localization] No string table '{table}' ({file})");
                tables[table] = byLocale;
            }
            foreach (Locale locale in new[] { SelectedLocale, AvailableLocales.Locales.FirstOrDefault() })
            {
                if (locale != null && byLocale.TryGetValue(locale.Identifier.Code, out var entries) && entries.TryGetValue(key, out string text))
                    return text;
            }
            return null;
        }
    }
}
