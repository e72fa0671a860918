using UnityEngine;

namespace Ibis.Audio
{
    [System.Serializable]
    // A simple class that stores the audio clip itself, and can also store its own individual volume.
    // This is used by all types of audio.
    public class ClipData
    {
        public AudioClip AudioClip;
        /// <summary>
        /// This is per-clip volume, separate from the global volumes in AudioConfig.
        /// </summary>
        public float BaseVolume = 1f;
    }
}
