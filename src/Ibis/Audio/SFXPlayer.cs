/*
 * Plays sound effects, with volume following the manager's SFX setting. SetNextPitch stores a
 * one-time pitch that PlayClip uses instead of the clip's pitch and then clears to zero. Zero
 * therefore means no override: after SetNextPitch(1.5), the next play uses 1.5 and later plays use
 * clipData.Pitch.
 */
using UnityEngine;

namespace Ibis.Audio
{
    public class SFXPlayer : AudioPlayer
    {
        private SFXClipData clipData;
        private float overridePitch;
        protected override void SuscribeToEvents()
        {
            if (audioManager)
            {
                UpdateMainVolume(audioManager.Settings.SFXVolume);
                audioManager.OnSFXVolumeChanged += UpdateMainVolume;
            }
        }

        protected override void UnsuscribeToEvents()
        {
            if (audioManager)
            {
                audioManager.OnSFXVolumeChanged -= UpdateMainVolume;
            }
        }

        protected override void ClipSetup(ClipData clip)
        {
            clipData = clip as SFXClipData;
        }

        protected override void PlayClip()
        {
            audioSource.pitch = clipData.Pitch;
            if (overridePitch != 0)
            {
                audioSource.pitch = overridePitch;
                overridePitch = 0f;
            }
            audioSource.PlayOneShot(clipData.AudioClip);
        }

        /// <summary>
        /// Passes Volume as the one-shot scale and keeps whatever pitch the source already has.
        /// </summary>
        public void PlayOneShotClip()
        {
            audioSource.PlayOneShot(clipData.AudioClip, Volume);
        }

        public void SetNextPitch(float pitch)
        {
            overridePitch = pitch;
        }
    }
}
