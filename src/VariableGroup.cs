/*
 * Asset holding named variables, each a string, float or bool, with typed setters and a split into
 * one dictionary per type. A variable's kind comes from the exact runtime type of the first value
 * stored under its key, and later sets must match that kind or are refused.
 */
using AYellowpaper.SerializedCollections;
using System;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(menuName = "Ibis/Variables/Group")]
public class VariableGroup : ScriptableObject
{
    public enum VariableType
    {
        None,
        String,
        Float,
        Bool
    }

    /// <summary>
    /// One tagged value: Type says which of the three fields is meaningful, and the inspector shows
    /// only that field.
    /// </summary>
    [Serializable]
    public class Variable
    {
        public VariableType Type = VariableType.String;

        public bool IsString => Type == VariableType.String;
        public bool IsFloat => Type == VariableType.Float;
        public bool IsBool => Type == VariableType.Bool;

        [ShowIf(nameof(IsString)), AllowNesting] public string StringValue;
        [ShowIf(nameof(IsFloat)), AllowNesting] public float FloatValue;
        [ShowIf(nameof(IsBool)), AllowNesting] public bool BoolValue;

        public Variable(object value)
        {
            Type = TypeToVariableType(value);
            SetValue(value);
        }

        public void SetValue(object value)
        {
            // Re-derives the type from the value. For an unsupported type, Type becomes None and
            // no field is written.
            Type = TypeToVariableType(value);
            switch (Type)
            {
                case VariableType.Float:
                    FloatValue = (float)value;
                    break;
                case VariableType.String:
                    StringValue = (string)value;
                    break;
                case VariableType.Bool:
                    BoolValue = (bool)value;
                    break;
            }
        }

        public bool CompareType(object value)
        {
            switch (Type)
            {
                case VariableType.None: return false;
                // A null value is a null string.
                case VariableType.String: return value == null || value.GetType() == typeof(string);
                // A Float variable given a boxed int such as 3 returns false, because the check
                // compares exact types.
                case VariableType.Float: return value?.GetType() == typeof(float);
                case VariableType.Bool: return value?.GetType() == typeof(bool);
            }
            return false;
        }

        /// <summary>
        /// Returns the field selected by Type, boxed as an object; None yields false with a null
        /// value.
        /// </summary>
        public bool TryGetValue(out object value)
        {
            switch (Type)
            {
                case VariableType.None:
                    value = default;
                    return false;
                case VariableType.String:
                    value = StringValue;
                    return true;
                case VariableType.Float:
                    value = FloatValue;
                    return true;
                case VariableType.Bool:
                    value = BoolValue;
                    return true;
            }

            value = null;
            return false;
        }
    }

    public SerializedDictionary<string, Variable> Variables;

    /// <summary>
    /// Copies each variable into the dictionary for its type, skipping None. They are returned as
    /// floats, strings, bools, an order that differs from the locals below.
    /// </summary>
    public (Dictionary<string, float> floats, Dictionary<string, string> strings, Dictionary<string, bool> bools) GetTypedDictionaries()
    {
        Dictionary<string, string> strings = new();
        Dictionary<string, float> floats = new();
        Dictionary<string, bool> bools = new();

        foreach (var v in Variables)
        {
            switch (v.Value.Type)
            {
                case VariableType.String: strings.TryAdd(v.Key, v.Value.StringValue); break;
                case VariableType.Float: floats.TryAdd(v.Key, v.Value.FloatValue); break;
                case VariableType.Bool: bools.TryAdd(v.Key, v.Value.BoolValue); break;
                case VariableType.None: break;
            }
        }

        return (floats, strings, bools);
    }

    /// <summary>
    /// For example, if "speed" holds a Bool, setting 2.5f is refused and returns false with the
    /// value unchanged; if "speed" is new, it is added as a Float.
    /// </summary>
    public bool TrySetVariable(string key, object value)
    {
        if (Variables.ContainsKey(key))
        {
            if (Variables[key].CompareType(value))
            {
                Variables[key].SetValue(value);
                return true;
            }

            else
            {
                return false;
            }
        }
        else
        {
            // A new key takes the value's type. A value of an unsupported type, such as an int, is
            // stored as None, which CompareType then rejects for every later value.
            Variables.Add(key, new Variable(value));
            return true;
        }
    }

    /// <summary>
    /// These wrappers box the value as its own exact type, so it maps to the matching kind;
    /// TrySetString with null maps to String.
    /// </summary>
    public bool TrySetString(string key, string value) => TrySetVariable(key, value);
    public bool TrySetFloat(string key, float value) => TrySetVariable(key, value);
    public bool TrySetBool(string key, bool value) => TrySetVariable(key, value);

    public static VariableType TypeToVariableType(object value)
    {
        // Exact type match only, so subclasses and other numeric types map to None; null is a string.
        if (value == null || value.GetType() == typeof(string)) return VariableType.String;
        if (value.GetType() == typeof(float)) return VariableType.Float;
        if (value.GetType() == typeof(bool)) return VariableType.Bool;
        return VariableType.None;
    }
}
