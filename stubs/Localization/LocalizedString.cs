// Stand-in for Unity Localization's LocalizedString and table references (no Unity here): looks
// its entry up in the selected locale's string table and fills "{name}" / "{group.name}" smart
// placeholders from its local variables (a VariablesGroupAsset or LocalizedString can be one).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Tables
{
    /// <summary>
    /// Holds a table collection name only. Unity's TableReference can also point to a collection by
    /// GUID, and its TableEntryReference to an entry by numeric key id.
    /// </summary>
    [Serializable]
    public struct TableReference
    {
        [SerializeField] private string m_TableCollectionName;

        public string TableCollectionName => m_TableCollectionName ?? "";

        public static implicit operator TableReference(string name) => new TableReference { m_TableCollectionName = name };

        public override string ToString() => TableCollectionName;
    }

    [Serializable]
    public struct TableEntryReference
    {
        [SerializeField] private string m_Key;

        public string Key => m_Key ?? "";

        public static implicit operator TableEntryReference(string key) => new TableEntryReference { m_Key = key };

        public override string ToString() => Key;
    }
}

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString : IVariable, IVariableGroup, IEnumerable<KeyValuePair<string, IVariable>>
    {
        private static readonly Regex Placeholder = new Regex(@"\{([A-Za-z_][\w]*(?:\.[A-Za-z_][\w]*)*)\}");

        [SerializeField] private TableReference m_TableReference;
        [SerializeField] private TableEntryReference m_TableEntryReference;
        [NonSerialized] private Dictionary<string, IVariable> variables = new Dictionary<string, IVariable>();

        public LocalizedString()
        {
        }

        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            m_TableReference = tableReference;
            m_TableEntryReference = entryReference;
        }

        public TableReference TableReference
        {
            get => m_TableReference;
            set => m_TableReference = value;
        }

        public TableEntryReference TableEntryReference
        {
            get => m_TableEntryReference;
            set => m_TableEntryReference = value;
        }

        private Dictionary<string, IVariable> Variables => variables ??= new Dictionary<string, IVariable>();

        public IVariable this[string name]
        {
            get => Variables[name];
            set => Variables[name] = value;
        }

        public int Count => Variables.Count;

        public void Add(string name, IVariable variable) => Variables.Add(name, variable);

        public bool Remove(string name) => Variables.Remove(name);

        public bool ContainsKey(string name) => Variables.ContainsKey(name);

        public bool TryGetValue(string name, out IVariable value) => Variables.TryGetValue(name, out value);

        public void Clear() => Variables.Clear();

        /// <summary>The entry's text, smart placeholders filled; a missing entry gives Unity's "No translation found" message.</summary>
        public string GetLocalizedString()
        {
            string table = TableReference.TableCollectionName, key = TableEntryReference.Key;
            if (key.Length == 0) return "";
            string text = LocalizationSettings.GetEntry(table, key);
            if (text == null) return $"No translation found for '{key}' in {table}";
            // Only plain {name} or {group.name} placeholders are filled here, and in every entry;
            // unknown names and formatter syntax such as {count:plural:...} stay as written. Unity
            // runs Smart Format, with its formatters, only on entries marked smart.
            return Placeholder.Replace(text, m => Resolve(m.Groups[1].Value.Split('.'))?.ToString() ?? m.Value);
        }

        private object Resolve(string[] path)
        {
            IVariable current = this;
            foreach (string part in path)
            {
                if (!(current is IVariableGroup group) || !group.TryGetValue(part, out current)) return null;
            }
            return current?.GetSourceValue(null);
        }

        public object GetSourceValue(ISelectorInfo selector) => GetLocalizedString();

        public IEnumerator<KeyValuePair<string, IVariable>> GetEnumerator() => Variables.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => $"{TableReference}/{TableEntryReference}";
    }
}
