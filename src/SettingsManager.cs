/*
 * Holds master, music and SFX volumes as serialized fields and forwards them to AudioManager, once
 * in Awake and again whenever a property is set. Each setter clamps to 0..1 before storing and
 * forwarding. Ambience volume is not held here.
 */
using UnityEngine;
using UnityUtils;


public class SettingsManager : Singleton<SettingsManager>
{
    [SerializeField] private float masterVolume = 1f;
    [SerializeField] private float musicVolume = 1f;
    [SerializeField] private float sfxVolume = 1f;

    public float MasterVolume
    {
        get => masterVolume;
        set
        {
            masterVolume = Mathf.Clamp01(value);
            AudioManager.Instance.SetMasterVolume(masterVolume);
        }
    }

    public float MusicVolume
    {
        get => musicVolume;
        set
        {
            musicVolume = Mathf.Clamp01(value);
            AudioManager.Instance.SetMusicVolume(musicVolume);
        }
    }

    public float SFXVolume
    {
        get => sfxVolume;
        set
        {
            sfxVolume = Mathf.Clamp01(value);
            AudioManager.Instance.SetSFXVolume(sfxVolume);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // These calls use the bus handles AudioManager caches in its own Awake, so they only take
        // effect once that has run.
        AudioManager.Instance.SetMasterVolume(masterVolume);
        AudioManager.Instance.SetMusicVolume(musicVolume);
        AudioManager.Instance.SetSFXVolume(sfxVolume);
    }
}
