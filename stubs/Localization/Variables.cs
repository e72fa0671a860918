// Stand-in for Unity Localization's persistent variables (no Unity here): typed variables and
// VariablesGroupAsset, a named set of them that smart strings read as "{group.name}".
using System;
using System.Collections.Generic;

namespace UnityEngine.Localization.SmartFormat.Core.Extensions
{
    public interface ISelectorInfo
    {
    }
}

namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
    using UnityEngine.Localization.SmartFormat.Core.Extensions;

    public interface IVariable
    {
        object GetSourceValue(ISelectorInfo selector);
    }

    public interface IVariableGroup
    {
        bool TryGetValue(string key, out IVariable value);
    }

    [Serializable]
    public class Variable<T> : IVariable
    {
        [SerializeField] private T m_Value;

        public event Action<T> ValueChanged;

        public T Value
        {
            get => m_Value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(m_Value, value)) return;
                m_Value = value;
                ValueChanged?.Invoke(value);
            }
        }

        public object GetSourceValue(ISelectorInfo selector) => Value;

        public override string ToString() => Value?.ToString();
    }

    [Serializable] public class IntVariable : Variable<int> { }
    [Serializable] public class FloatVariable : Variable<float> { }
    [Serializable] public class BoolVariable : Variable<bool> { }
    [Serializable] public class StringVariable : Variable<string> { }

    public class VariablesGroupAsset : ScriptableObject, IVariableGroup, IVariable
    {
        /// <summary>
        /// The variables are NonSerialized here, so they are not saved with the asset and exist
        /// only once added in code; Unity's VariablesGroupAsset keeps them serialized.
        /// </summary>
        [NonSerialized] private Dictionary<string, IVariable> variables = new Dictionary<string, IVariable>();

        private Dictionary<string, IVariable> Variables => variables ??= new Dictionary<string, IVariable>();

        public int Count => Variables.Count;
        public IEnumerable<string> Keys => Variables.Keys;
        public IEnumerable<IVariable> Values => Variables.Values;

        public IVariable this[string name]
        {
            get => Variables[name];
            set => Variables[name] = value;
        }

        public void Add(string name, IVariable variable) => Variables.Add(name, variable);

        public bool Remove(string name) => Variables.Remove(name);

        public bool ContainsKey(string name) => Variables.ContainsKey(name);

        public bool TryGetValue(string name, out IVariable value) => Variables.TryGetValue(name, out value);

        public void Clear() => Variables.Clear();

        public object GetSourceValue(ISelectorInfo selector) => this;
    }
}
