// Stand-in for the Input System's UnityEngine.InputSystem.InputValue (no Input System here): the
// value a PlayerInput message (OnMove, OnInteract, ...) carries; the host makes it.
using System;

namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        private readonly object value;

        internal InputValue(object value)
        {
            this.value = value;
        }

        public object Get() => value;

        /// <summary>The value as TValue: a button reads as 1/0 for numbers, a number as pressed or not for bool.</summary>
        public TValue Get<TValue>() where TValue : struct
        {
            if (value is TValue v) return v;
            if (value == null) return default;
            if (typeof(TValue) == typeof(bool)) return (TValue)(object)isPressed;
            object source = value is bool b ? (b ? 1f : 0f) : value;
            if (source is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(TValue)))
                return (TValue)Convert.ChangeType(source, typeof(TValue));
            throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from a {value.GetType().Name}");
        }

        /// <summary>A pressed button: true, or a value at or past the default press point (0.5).</summary>
        public bool isPressed => value switch
        {
            bool b => b,
            Vector2 v => v.magnitude >= 0.5f,
            IConvertible c => Convert.ToSingle(c) >= 0.5f,
            _ => false,
        };
    }
}
