/*
 * Asset of music and effect volumes, each 0 to 1, which AudioManager polls every frame for
 * changes.
 */
using UnityEngine;

namespace Ibis.Audio
{
    [CreateAssetMenu(fileName = "AudioConfig", menuName = "Ibis/Audio/Create Audio Config")]
    public class AudioConfig : ScriptableObject
    {
        [Range(0f, 1f)]
        public float MusicVolume = 1f;
        [Range(0f, 1f)]
        public float SFXVolume = 1f;
    }
}
