/*
 * Tracks enabled state through a list of disabling tags: it counts as enabled only while no tag is
 * held, and each real change fires events. Disabling a tag already held, or enabling one not held,
 * does nothing.
 */
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EnabledState : MonoBehaviour
{
    [ReadOnly] public bool IsEnabled = true;
    public bool EnabledOnStart = true;
    public List<string> DisabledTags = new();
    [SerializeField] private StateEvents Events;

    private void Start()
    {
        // Sets the initial flag without firing events and without looking at DisabledTags.
        IsEnabled = EnabledOnStart;
    }

    public void Enable(bool enable, string tag)
    {
        if (enable) Enable(tag); else Disable(tag);
    }

    public void Enable(string tag)
    {
        if (DisabledTags.Contains(tag))
        {
            DisabledTags.Remove(tag);
            RefreshState();
        }
    }

    public void Disable(string tag)
    {
        if (!DisabledTags.Contains(tag))
        {
            DisabledTags.Add(tag);
            RefreshState();
        }
    }

    private void RefreshState()
    {
        var state = DisabledTags.Count == 0;
        // Listeners run before IsEnabled is updated, so they read the previous value. For example,
        // Disable("a"), then Disable("b"), then Enable("a") fires OnDisabled three times and
        // leaves it disabled.
        Events.OnStateRefreshed?.Invoke(state);

        if (state)
            Events.OnEnabled?.Invoke();
        else
            Events.OnDisabled?.Invoke();

        IsEnabled = state;
    }

    [Serializable]
    public class StateEvents
    {
        public UnityEvent<bool> OnStateRefreshed;
        public UnityEvent OnEnabled;
        public UnityEvent OnDisabled;
    }
}
