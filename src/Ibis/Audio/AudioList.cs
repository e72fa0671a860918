using AYellowpaper.SerializedCollections;
using UnityEngine;

namespace Ibis.Audio
{
    [CreateAssetMenu(fileName = "AudioList", menuName = "Ibis/Audio/Create Audio List")]
    public class AudioList : ScriptableObject
    {
        // Dictionary of music names we can call from other scripts to easily play a clip of music
        public SerializedDictionary<string, MusicClipData> Music = new SerializedDictionary<string, MusicClipData>();

        // Dictionary of the name of the sounds we can call from other scripts to easily play a clip of sound effect
        public SerializedDictionary<string, SFXClipData> SFX = new SerializedDictionary<string, SFXClipData>();

        /// <summary>
        /// A missing key yields false and null instead of throwing, so callers can skip unknown
        /// names.
        /// </summary>
        public bool TryGetMusic(string key, out MusicClipData music)
        {
            if (Music.ContainsKey(key))
            {
                music = Music[key];
                return true;
            }
            else
            {
                music = null;
                return false;
            }
        }
        /// <summary>
        /// Same lookup as TryGetMusic, but over the SFX dictionary.
        /// </summary>
        public bool TryGetSFX(string key, out SFXClipData sfx)
        {
            if (SFX.ContainsKey(key))
            {
                sfx = SFX[key];
                return true;
            }
            else
            {
                sfx = null;
                return false;
            }
        }
    }
}
