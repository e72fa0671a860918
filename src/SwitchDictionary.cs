/*
 * Base for components that turn keyed items on and off. On Awake every item is turned off, and on
 * Start the default key is switched on if that option is set. Execution order -5 runs these before
 * default-order scripts.
 */
using AYellowpaper.SerializedCollections;
using NaughtyAttributes;
using System;
using UnityEngine;

[DefaultExecutionOrder(-5)]
public abstract class SwitchDictionary<TItem> : MonoBehaviour
{
    public SerializedDictionary<string, TItem> Targets = new();
    [ReadOnly] public string CurrentKey;
    public bool SwitchDefaultOnStart;
    [ShowIf(nameof(SwitchDefaultOnStart))] public string DefaultKey;

    private void Awake()
    {
        SwitchAllOff();
    }

    private void Start()
    {
        if (SwitchDefaultOnStart)
        {
            Switch(DefaultKey);
        }
    }

    public void Switch(string key) => Switch(key, true);

    /// <summary>
    /// Unknown keys are ignored. A known key becomes CurrentKey even when it is being turned off,
    /// and the other items keep their state. SwitchAll leaves CurrentKey unchanged.
    /// </summary>
    public void Switch(string key, bool state)
    {
        if (Targets.ContainsKey(key))
        {
            CurrentKey = key;
            SwitchItem(Targets[key], state);
        }
    }

    public virtual void FindTargets() { }

    protected abstract void SwitchItem(TItem item, bool state = true);

    public void SwitchAll(bool state)
    {
        foreach (var target in Targets.Values)
        {
            SwitchItem(target, state);
        }
    }
    [Button]

    public void SwitchAllOff()
    {
        SwitchAll(false);
    }
}

[Serializable]
public abstract class SwitchDictionaryItemBase
{
    public void SwitchOn() => Switch(true);
    public void SwitchOff() => Switch(false);
    public abstract void Switch(bool on);
}
