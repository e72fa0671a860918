using System;
using DG.Tweening;
using UnityEngine;

namespace Ibis.Audio
{
    /// <summary>
    /// Persistent singleton that stores all the audio in the game, along with methods to play it within the game
    /// with simple method calls
    /// </summary>
    /// This makes the script execute before the other scripts in the scene
    [DefaultExecutionOrder(-10)]
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager _Instance { get; private set; }

        [field: SerializeField]
        public Players AudioPlayers { get; private set; }

        // Expose the entire list we store in the inspector
        public AudioList AudioList;

        // Audio configuration for the volume of the music and sfx
        public AudioConfig Settings;
        private float currentMusicVolume;
        private float currentSFXVolume;

        // Return a bool stating if we are currently playing music or not
        public bool IsMusicPlaying => AudioPlayers.IsMusicPlaying;

        // Events to which other classes can subscribe to get update when the volume changes
        public event Action<float> OnMusicVolumeChanged;
        public event Action<float> OnSFXVolumeChanged;

        /// <summary>
        /// This class is a DDOL singleton. Assign it at awake and
        /// mark the game object it is in as don't destroy on load
        /// </summary>
        private void Awake()
        {
            // Set the persistent singleton
            if (_Instance == null)
            {
                _Instance = this;

                DontDestroyOnLoad(this.gameObject);
            }
            else
            {
                // A second AudioManager, with its players, is destroyed.
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// Monobehaviour start method called by Unity engine after all the Awake calls, but before all the Update()s
        /// </summary>
        private void Start()
        {
            // Setup the volume level from the configuration
            currentMusicVolume = Settings.MusicVolume;
            // Caching the starting volumes means no change event fires on the first Update.
            currentSFXVolume = Settings.SFXVolume;
        }

        /// <summary>
        /// Play an audio clip based on its key in the music dictionary
        /// </summary>
        /// <param name="key"></param>
        public void PlayMusic(string key)
        {
            if (AudioList.TryGetMusic(key, out MusicClipData music))
            {
                AudioPlayers.PlayMusic(music);
            }
        }
        public void PlayMusicAtTime(string key, float time)
        {
            if (AudioList.TryGetMusic(key, out MusicClipData music))
            {
                AudioPlayers.PlayMusicAtTime(music, time);
            }
        }
        public void PlayMusicAtCurrentTime(string key)
        {
            if (AudioList.TryGetMusic(key, out MusicClipData music))
            {
                // Starts the new track at the old track's playback time, which is 0 when nothing
                // is playing.
                AudioPlayers.PlayMusicAtTime(music, AudioPlayers.GetCurrentPlaybackTime());
            }
        }

        /// <summary>
        /// Fades over the default 1 second and does not clear the active player.
        /// </summary>
        public void StopMusic()
        {
            FadeOutMusic();
        }

        /// <summary>
        /// Play an audio clip based on its key in the SFX dictionary
        /// </summary>
        /// <param name="key"></param>
        public void PlaySFX(string key)
        {
            if (AudioList.TryGetSFX(key, out SFXClipData sfx))
            {
                AudioPlayers.PlaySFX(sfx);
            }
        }
        public void PlaySFX(string key, float pitch)
        {
            if (AudioList.TryGetSFX(key, out SFXClipData sfx))
            {
                AudioPlayers.PlaySFX(sfx, pitch);
            }
        }

        public void OnMusicPlayed(MusicPlayer newActivePlayer)
        {
            AudioPlayers.SetActiveMusicPlayer(newActivePlayer);
        }

        public void FadeOutMusic(float time = 1)
        {
            AudioPlayers.FadeMusicOut(time);
        }

        /// <summary>
        /// Length in seconds of the music clip under this key; -1 when the key is missing.
        /// </summary>
        public float GetMusicLength(string key)
        {
            if (AudioList.TryGetMusic(key, out MusicClipData music))
            {
                return music.AudioClip.length;
            }
            else
            {
                return -1f;
            }
        }

        /// <summary>
        /// Volume changes are found by polling the config each frame, not by a setter.
        /// </summary>
        private void Update()
        {
            if (Settings.MusicVolume != currentMusicVolume)
            {
                currentMusicVolume = Settings.MusicVolume;
                OnMusicVolumeChanged?.Invoke(currentMusicVolume);
            }

            if (Settings.SFXVolume != currentSFXVolume)
            {
                currentSFXVolume = Settings.SFXVolume;
                OnSFXVolumeChanged?.Invoke(currentSFXVolume);
            }
        }

        // Class to store all the music and SFX player used to play game audio stored in the scene
        [Serializable]
        public class Players
        {
            public MusicPlayer MusicPlayerA;
            public MusicPlayer MusicPlayerB;
            public SFXPlayer SFXPlayer;
            public SFXPlayer NoPitchSFXPlayer;

            [field: SerializeField]
            public MusicPlayer ActiveMusicPlayer { get; private set; }
            /// <summary>
            /// True once any player has been made active, even after its fade to zero.
            /// </summary>
            public bool IsMusicPlaying => ActiveMusicPlayer != null;

            public float GetCurrentPlaybackTime()
            {
                if (IsMusicPlaying)
                {
                    return ActiveMusicPlayer.GetAudioSource.time;
                }
                else
                {
                    return 0f;
                }
            }
            /// <summary>
            /// Players other than A or B are ignored; the previous active player is stopped before
            /// it is replaced.
            /// </summary>
            public void SetActiveMusicPlayer(MusicPlayer player)
            {
                if (IsMusicPlayer(player))
                {
                    if (ActiveMusicPlayer != null)
                    {
                        ActiveMusicPlayer.StopClip();
                    }

                    ActiveMusicPlayer = player;
                }
            }
            public void FadeMusicOut(float time = 1)
            {
                if (ActiveMusicPlayer != null)
                {
                    // The volume is tweened to 0, then the source stops.
                    ActiveMusicPlayer.GetAudioSource.DOFade(0, time).OnComplete(ActiveMusicPlayer.GetAudioSource.Stop);
                }
            }

            private bool IsMusicPlayer(MusicPlayer player)
            {
                return player == MusicPlayerA || player == MusicPlayerB;
            }

            // This class will manage the music player behaviour, implicitly cross-fading, to a different clip
            // There will be two music players, an A and a B, so calling this twice
            // will automatically fade out an existing clip and a fade in a new one
            public void PlayMusic(MusicClipData music)
            {
                // Matches only by AudioClip and only on the active player, if it is actually playing;
                // a track still fading out on the other player is started again.
                if (IsTrackPlaying(music))
                {
                    Debug.Log("track already playing");
                    return;
                }

                // Check which music player is playing currently, and fade to the other one
                if (ActiveMusicPlayer == null)
                {
                    MusicPlayerA.Play(music);
                }
                else if (ActiveMusicPlayer == MusicPlayerA)
                {
                    MusicPlayerB.Play(music);
                }
                else // Active will be B, and then play in A
                {
                    MusicPlayerA.Play(music);
                }
            }

            private bool IsTrackPlaying(MusicClipData musicClip)
            {
                return ActiveMusicPlayer != null && ActiveMusicPlayer.IsPlaying && ActiveMusicPlayer.CurrentTrack == musicClip.AudioClip;
            }

            // This class will manage the music player behaviour, explicitly starting it at a certain time
            public void PlayMusicAtTime(MusicClipData music, float playbackStartTime)
            {
                PlayMusic(music);
                // Playing the track makes its player active; if the active player already plays
                // it, that player is sought to that time.
                ActiveMusicPlayer.SetTime(playbackStartTime);
            }

            // This class will manage the sfx player behaviour, playing the clip one time
            public void PlaySFX(SFXClipData sfx)
            {
                if (sfx.RandomPitch)
                {
                    SFXPlayer.Play(sfx);
                }
                else
                {
                    NoPitchSFXPlayer.Play(sfx);
                }
            }
            public void PlaySFX(SFXClipData sfx, float pitch)
            {
                // The explicit pitch always goes to the SFXPlayer, even for clips without
                // RandomPitch.
                SFXPlayer.SetNextPitch(pitch);
                SFXPlayer.Play(sfx);
            }
        }
    }
}
