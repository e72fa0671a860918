// Stand-in for Unity's serializer (engine stand-in; no Unity here): the defaults a new component
// or ScriptableObject gets, JSON assets for Resources.Load, and the copies Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Instance))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
            }
        }

        internal static bool IsSerializableClass(Type type)
            => type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(Object).IsAssignableFrom(type)
               && !typeof(Delegate).IsAssignableFrom(type) && !(type.Namespace ?? "").StartsWith("System")
               && type.GetConstructor(Type.EmptyTypes) != null;

        /// <summary>"" for null strings, new lists, arrays, UnityEvents and [Serializable] class instances.</summary>
        internal static void ApplyDefaults(object target, int depth = 0)
        {
            // This stub stops after depth 7, eight levels of nesting, while Unity's serializer
            // goes ten levels deep.
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type ft = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (typeof(UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract) value = Activator.CreateInstance(ft);
                    else if (IsSerializableClass(ft)) value = Activator.CreateInstance(ft);
                    if (value == null) continue;
                    f.SetValue(target, value);
                }
                if (IsSerializableClass(ft) && !typeof(UnityEventBase).IsAssignableFrom(ft)) ApplyDefaults(value, depth + 1);
            }
        }
    }

    /// <summary>Fills an asset's serialized fields from a JSON object whose keys are the field names.</summary>
    internal static class JsonFields
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };

        internal static void Fill(object target, string json)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            var fields = Serializer.SerializedFields(target.GetType()).ToList();
            foreach (JsonProperty property in doc.RootElement.EnumerateObject())
            {
                FieldInfo f = fields.FirstOrDefault(x => x.Name == property.Name)
                    ?? fields.FirstOrDefault(x => string.Equals(x.Name.TrimStart('_'), property.Name, StringComparison.OrdinalIgnoreCase));
                if (f == null)
                {
                    Debug.LogWarning($"[Resources] {target.GetType().Name} has no serialized field '{property.Name}'");
                    continue;
                }
                f.SetValue(target, property.Value.Deserialize(f.FieldType, Options));
            }
        }
    }

    /// <summary>Instantiate: copies a hierarchy, its components and their serialized values.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                // Field values are copied by reference here, so a list, array or serializable
                // class in the copy is the same object as in the original, whereas Unity's
                // Instantiate gives the copy its own data.
                foreach (FieldInfo f in Serializer.SerializedFields(so.GetType())) f.SetValue(copy, f.GetValue(so));
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            World world = World.Current;
            var map = new Dictionary<Object, Object>();
            List<Component> previousWakes = world.DeferredWakes;
            var wakes = new List<Component>();
            world.DeferredWakes = wakes;
            GameObject clone;
            try
            {
                clone = CopyObject(source, map);
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
                }
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, false);
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            finally
            {
                world.DeferredWakes = previousWakes;
            }
            if (previousWakes != null) previousWakes.AddRange(wakes);
            else world.WakeAll(wakes);
            return original is Component comp ? map[comp] : clone;
        }

        private static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = source.transform is RectTransform
                ? new GameObject(source.name, typeof(RectTransform)) { tag = source.tag, layer = source.layer }
                : new GameObject(source.name) { tag = source.tag, layer = source.layer };
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components.Skip(1))
            {
                Component added = copy.GetComponent(component.GetType()) != null && component.GetType().IsDefined(typeof(DisallowMultipleComponent), true)
                    ? copy.GetComponent(component.GetType())
                    : copy.AddComponent(component.GetType());
                if (component is Behaviour b) ((Behaviour)added).enabled = b.enabled;
                map[component] = added;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyObject(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Serializer.SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                // A copied UnityEvent starts with no listeners in this stub, while Unity's
                // Instantiate keeps the persistent listeners set up on the original.
                case UnityEventBase _: return Activator.CreateInstance(value.GetType());
                // Dictionaries are copied here, though Unity's serializer does not serialize them,
                // so in Unity they are not carried over by Instantiate.
                case IDictionary dictionary:
                    var newDictionary = (IDictionary)Activator.CreateInstance(value.GetType());
                    foreach (DictionaryEntry entry in dictionary) newDictionary[CopyValue(entry.Key, map)] = CopyValue(entry.Value, map);
                    return newDictionary;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            Type type = value.GetType();
            if (Serializer.IsSerializableClass(type) && !typeof(UnityEventBase).IsAssignableFrom(type))
            {
                object copy = Activator.CreateInstance(type);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
