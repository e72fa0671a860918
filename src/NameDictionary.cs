using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Objects holds components taken from a parent; lookups find them by their type's name.
/// </summary>
public class NameDictionary<T>
{
    public List<T> Objects = new();
    private Dictionary<string, T> objectDictionary = new();

    public void PopulateFrom(GameObject parent)
    {
        // Replaces the list with the parent's components of type T, and the dictionary with them by
        // type name; the first of a type is kept.
        Objects = parent.GetComponents<T>().ToList();
        objectDictionary = new();
        Objects.ForEach(o => objectDictionary.TryAdd(o.GetType().Name, o));
    }

    public bool TryGetValue(string key, out T value)
    {
        if (objectDictionary.TryGetValue(key, out value))
        {
            return true;
        }

        return false;
    }

    public bool HasKey(string key)
    {
        return objectDictionary.ContainsKey(key);
    }
}
