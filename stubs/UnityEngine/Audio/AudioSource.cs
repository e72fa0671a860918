// Stand-in for UnityEngine.AudioSource and AudioClip (engine stand-in; no Unity here): nothing is
// heard; a source keeps its settings and plays on the engine's real-time clock (not timeScale).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? samples / (float)frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        private bool playing, paused;
        /// <summary>Play position when the clock was last read into it; playback runs from startedAt.</summary>
        private float offset, startedAt;
        /// <summary>The most recent PlayOneShot calls, newest last (for the host and tests to read).</summary>
        private readonly List<(AudioClip clip, float volumeScale)> oneShots = new List<(AudioClip, float)>();

        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool mute { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;

        /// <summary>A new clip stops the source, as in Unity.</summary>
        public AudioClip clip
        {
            get => m_Clip;
            set
            {
                if (m_Clip == value) return;
                Stop();
                m_Clip = value;
            }
        }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public float pitch
        {
            get => m_Pitch;
            set
            {
                Rebase();
                m_Pitch = value;
            }
        }

        public bool isPlaying
        {
            get
            {
                Rebase();
                return playing && !paused;
            }
        }

        public float time
        {
            get
            {
                Rebase();
                return offset;
            }
            set
            {
                offset = m_Clip != null ? Mathf.Clamp(value, 0f, m_Clip.length) : Mathf.Max(0f, value);
                startedAt = Time.realtimeSinceStartup;
            }
        }

        /// <summary>Moves the clock into offset: ends a finished clip, wraps a looping one.</summary>
        private void Rebase()
        {
            float now = Time.realtimeSinceStartup;
            if (playing && !paused)
            {
                offset += (now - startedAt) * m_Pitch;
                float length = m_Clip != null ? m_Clip.length : 0f;
                if (loop && length > 0f) offset %= length;
                else if (offset >= length)
                {
                    playing = false;
                    offset = 0f;
                }
            }
            startedAt = now;
        }

        /// <summary>Restarts a playing source; a stopped one starts where time was set (0 by default).</summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_Clip == null) return;
            if (playing) offset = 0f;
            playing = true;
            paused = false;
            startedAt = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            playing = paused = false;
            offset = 0f;
        }

        public void Pause()
        {
            Rebase();
            if (playing) paused = true;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            oneShots.Add((clip, volumeScale));
            if (oneShots.Count > 16) oneShots.RemoveAt(0);
        }

        private void OnEnable()
        {
            if (playOnAwake) Play();
        }

        private void OnDisable() => Stop();
    }
}
