/*
 * Plays music on the audio source inherited from AudioPlayer, using DOTween to fade in and out. On
 * subscribe it takes the music volume from the manager's settings and tracks later changes.
 * ClipSetup stores the clip as MusicClipData, whose fade times then decide how PlayClip and
 * StopClip behave. PlayClip also reports the player to the manager.
 */
using DG.Tweening;
using UnityEngine;

namespace Ibis.Audio
{
    public class MusicPlayer : AudioPlayer
    {
        private MusicClipData clipData;
        public AudioClip CurrentTrack => clipData.AudioClip;

        protected override void SuscribeToEvents()
        {
            if (audioManager)
            {
                UpdateMainVolume(audioManager.Settings.MusicVolume);
                audioManager.OnMusicVolumeChanged += UpdateMainVolume;
            }
        }

        protected override void UnsuscribeToEvents()
        {
            if (audioManager)
            {
                audioManager.OnMusicVolumeChanged -= UpdateMainVolume;
            }
        }

        protected override void ClipSetup(ClipData clip)
        {
            // The `as` cast yields null for any clip that is not MusicClipData.
            clipData = clip as MusicClipData;
        }

        protected override void PlayClip()
        {
            // A fade-out still running on the source would stop the new clip when it completes.
            audioSource.DOKill();
            // Starts silent and ramps to Volume, e.g. FadeInTime 2 reaches full Volume after two
            // seconds.
            if (clipData.FadeInTime > 0)
            {
                audioSource.volume = 0f;
                audioSource.Play();
                audioSource.DOFade(Volume, clipData.FadeInTime);
                audioManager.OnMusicPlayed(this);
            }
            else
            {
                audioSource.volume = Volume;
                audioSource.Play();
                audioManager.OnMusicPlayed(this);
            }
        }

        public void SetTime(float time)
        {
            // Seeks playback to the given position in seconds.
            audioSource.time = time;
        }


        public void StopClip()
        {

            if (clipData.FadeOutTime > 0)
            {
                // Stop runs only when the fade finishes, so a PlayClip during the fade kills the
                // tween and playback continues.
                audioSource.DOFade(0f, clipData.FadeOutTime).OnComplete(() => audioSource.Stop());
            }
            else
            {
                audioSource.Stop();
            }
        }

        public bool IsPlaying => audioSource.isPlaying;
    }
}
