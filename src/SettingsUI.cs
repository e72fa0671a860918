/*
 * Binds three volume sliders to SettingsManager in both directions. Start copies the stored
 * volumes into the sliders before adding the listeners, so those initial assignments do not write
 * back. After that, each slider change is stored straight away.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsUI : MonoBehaviour
{
    [SerializeField] private Slider masterVolumeSlider;
    [SerializeField] private Slider musicVolumeSlider;
    [SerializeField] private Slider sfxVolumeSlider;

    void Start()
    {
        masterVolumeSlider.value = SettingsManager.Instance.MasterVolume;
        musicVolumeSlider.value = SettingsManager.Instance.MusicVolume;
        sfxVolumeSlider.value = SettingsManager.Instance.SFXVolume;

        masterVolumeSlider.onValueChanged.AddListener(OnMasterVolumeChanged);
        musicVolumeSlider.onValueChanged.AddListener(OnMusicVolumeChanged);
        sfxVolumeSlider.onValueChanged.AddListener(OnSFXVolumeChanged);
    }

    /// <summary>
    /// Each handler writes the raw slider value; any range limits come from the slider's own min
    /// and max.
    /// </summary>
    void OnMasterVolumeChanged(float value)
    {
        SettingsManager.Instance.MasterVolume = value;
    }

    void OnMusicVolumeChanged(float value)
    {
        SettingsManager.Instance.MusicVolume = value;
    }

    void OnSFXVolumeChanged(float value)
    {
        SettingsManager.Instance.SFXVolume = value;
    }
}
