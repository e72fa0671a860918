using UnityEngine;

namespace Ibis.Audio
{
    /// <summary>
    /// Base of the music and SFX players: owns the AudioSource and keeps the main volume (from
    /// AudioConfig, through the AudioManager it sits under) and the volume of the clip it plays.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public abstract class AudioPlayer : MonoBehaviour
    {
        protected AudioSource audioSource;
        protected AudioManager audioManager;

        private float mainVolume = 1f;
        private float clipVolume = 1f;

        /// <summary>
        /// The volume the source plays at: main volume × the clip's base volume.
        /// </summary>
        public float Volume => mainVolume * clipVolume;

        public AudioSource GetAudioSource => audioSource;

        /// <summary>
        /// The manager is looked up on this object or a parent, as the players are the manager's
        /// children.
        /// </summary>
        private void Awake()
        {
            audioSource = GetComponent<AudioSource>();
            audioManager = GetComponentInParent<AudioManager>();
        }

        private void OnEnable()
        {
            SuscribeToEvents();
        }

        private void OnDisable()
        {
            UnsuscribeToEvents();
        }

        /// <summary>
        /// Loads the clip into the source and takes its base volume, then lets the subclass start it.
        /// </summary>
        public void Play(ClipData clip)
        {
            clipVolume = clip.BaseVolume;
            audioSource.volume = Volume;
            audioSource.clip = clip.AudioClip;
            ClipSetup(clip);
            PlayClip();
        }

        /// <summary>
        /// Applied to the source at once, so a running fade may overwrite it.
        /// </summary>
        protected void UpdateMainVolume(float volume)
        {
            mainVolume = volume;
            audioSource.volume = Volume;
        }

        protected abstract void SuscribeToEvents();
        protected abstract void UnsuscribeToEvents();
        protected abstract void ClipSetup(ClipData clip);
        protected abstract void PlayClip();
    }
}
