using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Objects holds components taken from a parent, while lookups read a separate dictionary that this
/// class never fills.
/// </summary>
public class NameDictionary<T>
{
    public List<T> Objects = new();
    private Dictionary<string, T> objectDictionary = new();

    public void PopulateFrom(GameObject parent)
    {
        // Replaces the list with the parent's components of type T; the dictionary is not touched.
        Objects = parent.GetComponents<T>().ToList();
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
