/*
 * Wraps the FMOD Studio runtime as a scene singleton. It caches four mixer buses when it wakes,
 * plays one-shots, and keeps handles to longer-lived event instances so they can be stopped or
 * released together. Instances made through CreateEventInstance go into persistentEvents. Named
 * ones also go into namedInstances under caller-chosen strings, and a name always maps to the
 * newest instance made for it. Emitters add themselves by RegistrationKey so the global stop and
 * pause calls can reach them. Volume setters clamp to 0..1 and mirror the value in a public
 * property, while the bus-path variants touch FMOD only.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using TorriVel.Framework.Audio;
using UnityEngine;
using UnityUtils;

public class AudioManager : Singleton<AudioManager>
{
    /// <summary>
    /// These hold the last values set through the matching setters, after clamping. They start at 1
    /// and are never read back from FMOD, so a change made with SetBusVolume leaves them unchanged.
    /// </summary>
    public float MasterVolume { get; private set; } = 1f;
    public float MusicVolume { get; private set; } = 1f;
    public float SFXVolume { get; private set; } = 1f;
    public float AmbienceVolume { get; private set; } = 1f;
    
    /// <summary>
    /// Bus handles are looked up once in Awake, and the volume, mute and pause methods use these
    /// cached handles, so Awake must have run before any of them is called.
    /// </summary>
    private Bus masterBus;
    private Bus musicBus;
    private Bus sfxBus;
    private Bus ambienceBus;
    
    /// <summary>
    /// Holds every instance this class creates for later control. The stop-all methods and
    /// OnDestroy stop and release each one, then empty the list.
    /// </summary>
    private List<EventInstance> persistentEvents = new List<EventInstance>();
    /// <summary>
    /// Holds one emitter per RegistrationKey, and the first emitter registered under a key keeps
    /// it.
    /// </summary>
    private Dictionary<string, ExtendedEventEmitter> registeredEmitters = new Dictionary<string, ExtendedEventEmitter>();
    /// <summary>
    /// Named instances are also in persistentEvents, so whatever clears persistentEvents must clear
    /// this map too, as the stop-all methods do.
    /// </summary>
    private Dictionary<string, EventInstance> namedInstances = new Dictionary<string, EventInstance>();
    
    public bool IsPaused { get; private set; }
    public bool IsMuted { get; private set; }
    
    /// <summary>
    /// Raised by StopAllPersistentEvents and StopAllAudio after the instances are stopped and both
    /// collections are cleared.
    /// </summary>
    public event System.Action OnAllAudioStopped;
    /// <summary>
    /// Carries the new paused flag from PauseAllAudio only; PauseAllEmitters does not raise it.
    /// </summary>
    public event System.Action<bool> OnAudioPaused;


    protected override void Awake()
    {
        base.Awake();
        InitializeBuses();
    }

    private void InitializeBuses()
    {
        // "bus:/" is the FMOD master bus path. The other three paths must match bus names in the
        // FMOD project, or their handles will be invalid.
        masterBus = RuntimeManager.GetBus("bus:/");
        musicBus = RuntimeManager.GetBus("bus:/BGM");
        sfxBus = RuntimeManager.GetBus("bus:/SFX");
        ambienceBus = RuntimeManager.GetBus("bus:/BGA");
    }
    /// <summary>
    /// Searches loaded objects with FindFirstObjectByType instead of going through Instance, which
    /// by default skips inactive objects. It returns false when no manager is found.
    /// </summary>
    public static bool TryGetExistingInstance(out AudioManager instance)
    {
        instance = FindFirstObjectByType<AudioManager>();
        return instance != null;
    }

    #region Volume Controls
    /// <summary>
    /// Each setter clamps first, so SetMasterVolume(1.4f) stores 1 in MasterVolume and sends 1 to
    /// the bus, and negative values become 0.
    /// </summary>
    public void SetMasterVolume(float volume)
    {
        MasterVolume = Mathf.Clamp01(volume);
        masterBus.setVolume(MasterVolume);
    }

    public void SetMusicVolume(float volume)
    {
        MusicVolume = Mathf.Clamp01(volume);
        musicBus.setVolume(MusicVolume);
    }

    public void SetSFXVolume(float volume)
    {
        SFXVolume = Mathf.Clamp01(volume);
        sfxBus.setVolume(SFXVolume);
    }

    public void SetAmbienceVolume(float volume)
    {
        AmbienceVolume = Mathf.Clamp01(volume);
        ambienceBus.setVolume(AmbienceVolume);
    }

    /// <summary>
    /// Resolves the path on every call. An invalid path returns 0, which cannot be told apart from
    /// a bus set to silence.
    /// </summary>
    public float GetBusVolume(string busPath)
    {
        Bus bus = RuntimeManager.GetBus(busPath);
        if (bus.isValid())
        {
            bus.getVolume(out float volume);
            return volume;
        }

        return 0f;
    }

    /// <summary>
    /// Invalid paths are ignored silently. The public volume properties are not updated, even when
    /// the path names one of the cached buses.
    /// </summary>
    public void SetBusVolume(string busPath, float volume)
    {
        Bus bus = RuntimeManager.GetBus(busPath);
        if (bus.isValid())
        {
            bus.setVolume(Mathf.Clamp01(volume));
        }
    }
    #endregion
    
    #region PlayAudio
    
    /// <summary>
    /// Play a one-shot sound at a specific position
    /// </summary>
    public void PlayOneShot(EventReference eventRef, Vector3 position)
    {
        RuntimeManager.PlayOneShot(eventRef, position);
    }

    /// <summary>
    /// Play a one-shot sound attached to a transform
    /// </summary>
    public void PlayOneShot(EventReference eventRef, Transform transform = null)
    {
        // A null transform plays the sound at the world origin instead of failing.
        Vector3 position = transform != null ? transform.position : Vector3.zero;
        RuntimeManager.PlayOneShot(eventRef, position);
    }

    /// <summary>
    /// Play a one-shot sound with parameters
    /// </summary>
    public void PlayOneShotWithParameters(EventReference eventRef, Vector3 position, params (string param, float value)[] parameters)
    {
        // Parameters are set before start, so the sound begins with them. Calling release right
        // after start lets FMOD free the instance once it finishes, and no handle is kept here.
        EventInstance instance = RuntimeManager.CreateInstance(eventRef);
        
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
        
        foreach (var (param, value) in parameters)
        {
            instance.setParameterByName(param, value);
        }
        
        instance.start();
        instance.release();
    }
    
    /// <summary>
    /// Create a persistent event instance that will be tracked by the AudioManager
    /// </summary>
    public EventInstance CreateEventInstance(EventReference eventRef)
    {
        // The instance is created but not started, so the caller must start it. It stays in
        // persistentEvents until it is stopped through this class or removed by cleanup.
        EventInstance instance = RuntimeManager.CreateInstance(eventRef);
        persistentEvents.Add(instance);
        return instance;
    }
    
    /// <summary>
    /// Create and register a named persistent event instance
    /// </summary>
    public EventInstance CreateNamedInstance(string name, EventReference eventRef)
    {
        // Reusing a name replaces the old instance: it is cut off immediately, released and
        // dropped from persistentEvents before the new one is tracked.
        if (namedInstances.TryGetValue(name, out var existing))
        {
            existing.stop(STOP_MODE.IMMEDIATE);
            existing.release();
            persistentEvents.Remove(existing);
        }

        EventInstance instance = CreateEventInstance(eventRef);
        namedInstances[name] = instance;
        
        return instance;
    }
    
    /// <summary>
    /// Get a named persistent event instance
    /// </summary>
    public EventInstance GetNamedInstance(string name)
    {
        // A missing name yields default(EventInstance), which PlayNamedInstance treats as invalid.
        if (namedInstances.TryGetValue(name, out EventInstance instance))
        {
            return instance;
        }
        return default;
    }
    
    /// <summary>
    /// Create and start a named persistent event instance
    /// </summary>
    public EventInstance PlayNamedInstance(string name, EventReference eventRef)
    {
        EventInstance instance = GetNamedInstance(name);

        // A new instance is created only when the name is unknown or its handle is no longer
        // valid. An existing valid instance is restarted with start() instead.
        if (!instance.isValid())
        {
            instance = CreateNamedInstance(name, eventRef);
        }
        
        instance.start();
        return instance;
    }
    
    /// <summary>
    /// Stop a named persistent event instance
    /// </summary>
    public void StopNamedInstance(string name, bool allowFadeout = true)
    {
        if (namedInstances.TryGetValue(name, out var instance))
        {
            // Stopping keeps the instance tracked and unreleased, so PlayNamedInstance can start
            // it again under the same name.
            STOP_MODE mode = allowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE;
            instance.stop(mode);
        }
    }
    
    /// <summary>
    /// Release a named persistent event instance
    /// </summary>
    public void ReleaseNamedInstance(string name)
    {
        // Unlike StopNamedInstance, this ends the name: the instance is stopped at once, released
        // and removed from both collections.
        if (namedInstances.TryGetValue(name, out var instance))
        {
            instance.stop(STOP_MODE.IMMEDIATE);
            instance.release();
            persistentEvents.Remove(instance);
            namedInstances.Remove(name);
        }
    }
    
    #endregion

    #region Emitter Management
    public void RegisterEmitter(ExtendedEventEmitter emitter)
    {
        // Null emitters and empty keys are ignored. A second emitter whose key is already in use
        // is not added and does not replace the first.
        if (emitter == null || string.IsNullOrEmpty(emitter.RegistrationKey))
        {
            return;
        }

        if (!registeredEmitters.ContainsKey(emitter.RegistrationKey))
        {
            registeredEmitters.Add(emitter.RegistrationKey, emitter);
        }
    }

    public void UnregisterEmitter(ExtendedEventEmitter emitter)
    {
        if (emitter == null || string.IsNullOrEmpty(emitter.RegistrationKey))
        {
            return;
        }

        // Only the emitter that registered under this key removes it.
        if (registeredEmitters.TryGetValue(emitter.RegistrationKey, out ExtendedEventEmitter registered) && registered == emitter)
        {
            registeredEmitters.Remove(emitter.RegistrationKey);
        }
    }

    public ExtendedEventEmitter GetEmitter(string key)
    {
        // Returns null for unknown keys. A stored emitter whose object has been destroyed is still
        // returned, and it compares equal to null until CleanupInvalidInstances removes it.
        if (registeredEmitters.TryGetValue(key, out ExtendedEventEmitter emitter))
        {
            return emitter;
        }
        return null;
    }
    #endregion

    #region Global Control
    /// <summary>
    /// Stop all persistent event instances
    /// </summary>
    public void StopAllPersistentEvents()
    {
        // Always stops immediately, unlike StopAllAudio. Every handle is released, so callers must
        // not use instances they obtained earlier.
        foreach (var instance in persistentEvents)
        {
            instance.stop(STOP_MODE.IMMEDIATE);
            instance.release();
        }
        
        persistentEvents.Clear();
        namedInstances.Clear();
        OnAllAudioStopped?.Invoke();
    }

    /// <summary>
    /// Stop all registered emitters and their audio
    /// </summary>
    public void StopAllEmitters(bool allowFadeout = true)
    {
        // Skips destroyed emitters and those flagged ExcludeFromGlobalStop, and leaves the map
        // itself unchanged.
        foreach (var kvp in registeredEmitters)
        {
            ExtendedEventEmitter emitter = kvp.Value;

            if (emitter != null && !emitter.ExcludeFromGlobalStop)
            {
                emitter.Stop(allowFadeout);
            }
        }
    }

    /// <summary>
    /// Stop all registered emitters and persistent event instances
    /// </summary>
    public void StopAllAudio(bool allowFadeout = true)
    {
        // Emitters are stopped first. Then the same stop, release and clear sequence as
        // StopAllPersistentEvents runs with the chosen mode, so with ALLOWFADEOUT instances fade
        // out after their handles are already released.
        StopAllEmitters(allowFadeout);
        STOP_MODE mode = allowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE;
        foreach (var instance in persistentEvents)
        {
            instance.stop(mode);
            instance.release();
        }
        
        persistentEvents.Clear();
        namedInstances.Clear();
        OnAllAudioStopped?.Invoke();
    }

    /// <summary>
    /// Pause all audio globally
    /// </summary>
    public void PauseAllAudio(bool pause)
    {
        // Pausing the master bus covers its child buses. The pause state that PauseAllEmitters
        // sets on emitters is separate from this.
        masterBus.setPaused(pause);
        IsPaused = pause;
        OnAudioPaused?.Invoke(pause);
    }

    /// <summary>
    /// Pause all registered emitters
    /// </summary>
    public void PauseAllEmitters(bool pause)
    {
        // Uses the same ExcludeFromGlobalStop flag as StopAllEmitters, so excluded emitters keep
        // playing through a pause too.
        foreach (var kvp in registeredEmitters)
        {
            ExtendedEventEmitter emitter = kvp.Value;

            if (emitter != null && !emitter.ExcludeFromGlobalStop)
            {
                emitter.SetPaused(pause);
            }
        }
    }
    #endregion

    public void MuteAllAudio(bool mute)
    {
        // Only the master mute is mirrored in IsMuted; the music, SFX and ambience mutes below
        // have no matching property.
        masterBus.setMute(mute);
        IsMuted = mute;
    }

    public void MuteMusic(bool mute)
    {
        musicBus.setMute(mute);
    }

    public void MuteSFX(bool mute)
    {
        sfxBus.setMute(mute);
    }

    public void MuteAmbience(bool mute)
    {
        ambienceBus.setMute(mute);
    }

    
    /// <summary>
    /// Set a parameter on an event instance
    /// </summary>
    public void SetParameter(EventInstance eventInstance, string parameterName, float value)
    {
        eventInstance.setParameterByName(parameterName, value);
    }

    /// <summary>
    /// Set a parameter on a one-shot event before playing
    /// </summary>
    public void SetParameter(EventReference eventRef, string parameterName, float value)
    {
        // Plays an untracked fire-and-forget instance with one parameter set and no 3D position.
        // Release lets FMOD free it after playback.
        var instance = RuntimeManager.CreateInstance(eventRef);
        instance.setParameterByName(parameterName, value);
        instance.start();
        instance.release();
    }

    /// <summary>
    ///  Set a global parameter
    /// </summary>
    public void SetGlobalParameter(string parameterName, float value)
    {
        // Global parameters live on the Studio system rather than on an instance, so this affects
        // every event that reads the parameter.
        RuntimeManager.StudioSystem.setParameterByName(parameterName, value);
    }

    /// <summary>
    ///  Get a global parameter
    /// </summary>
    public float GetGlobalParameter(string parameterName)
    {
        // The FMOD result code is discarded, so a missing parameter is not reported.
        RuntimeManager.StudioSystem.getParameterByName(parameterName, out float value);
        return value;
    }

    /// <summary>
    /// Set a global parameter by label
    /// </summary>
    public void SetGlobalParameterByLabel(string parameterName, string label)
    {
        RuntimeManager.StudioSystem.setParameterByNameWithLabel(parameterName, label);
    }
    #region Event Control

    /// <summary>
    /// Stop a specific event instance
    /// </summary>
    public void StopEventInstance(EventInstance eventInstance, STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
    {
        // The handle is released and dropped from persistentEvents, but namedInstances is not
        // touched here. CleanupInvalidInstances later removes names whose handles have become
        // invalid.
        eventInstance.stop(stopMode);
        eventInstance.release();
        persistentEvents.Remove(eventInstance);
    }

    /// <summary>
    /// Get the playback state of an event instance
    /// </summary>
    public PLAYBACK_STATE GetPlaybackState(EventInstance instance)
    {
        // An invalid or default handle counts as STOPPED without querying FMOD, so IsPlaying
        // returns false for it.
        if (instance.isValid())
        {
            instance.getPlaybackState(out PLAYBACK_STATE state);
            return state;
        }
        return PLAYBACK_STATE.STOPPED;
    }

    /// <summary>
    /// Check if an event instance is playing
    /// </summary>
    public bool IsPlaying(EventInstance instance)
    {
        return GetPlaybackState(instance) == PLAYBACK_STATE.PLAYING;
    }
    #endregion

    #region Cleanup
    private void OnDestroy()
    {
        // Stops and releases tracked instances immediately when the manager is destroyed. Emitters
        // are only forgotten here, not stopped.
        StopAllPersistentEvents();
        registeredEmitters.Clear();
    }

    /// <summary>
    /// Manual cleanup method to remove invalid instances
    /// </summary>
    public void CleanupInvalidInstances()
    {
        // Drops handles FMOD no longer considers valid, such as ones released elsewhere. The
        // dictionaries are cleaned in two passes because a Dictionary cannot be changed while it
        // is being enumerated.
        persistentEvents.RemoveAll(i => !i.isValid());

        var keysToRemove = new List<string>();
        foreach (var kvp in namedInstances)
        {
            if (!kvp.Value.isValid())
            {
                keysToRemove.Add(kvp.Key);
            }
        }
        
        foreach (var key in keysToRemove)
        {
            namedInstances.Remove(key);
        }

        var emitterKeysToRemove = new List<string>();
        foreach (var kvp in registeredEmitters)
        {
            // This catches emitters destroyed without calling UnregisterEmitter, because Unity's
            // == null is true for destroyed objects.
            if (kvp.Value == null)
            {
                emitterKeysToRemove.Add(kvp.Key);
            }
        }
        
        foreach (var key in emitterKeysToRemove)
        {
            registeredEmitters.Remove(key);
        }
    }
    #endregion

    /// <summary>
    /// Get debug information about active audio
    /// </summary>
    public string GetDebugInfo()
    {
        // Master volume prints with two decimals, so 0.5 shows as 0.50.
        return $"AudioManager Status:\n" +
               $"- Persistent Events: {persistentEvents.Count}\n" +
               $"- Named Instances: {namedInstances.Count}\n" +
               $"- Registered Emitters: {registeredEmitters.Count}\n" +
               $"- Master Volume: {MasterVolume:F2}\n" +
               $"- Is Paused: {IsPaused}\n" +
               $"- Is Muted: {IsMuted}";
    }


}
