/*
 * Component that forwards music and effect calls by key to the AudioManager singleton, which must
 * already exist when any method runs.
 */
using UnityEngine;

namespace Ibis.Audio
{
    public class AudioProxy : MonoBehaviour
    {
        /// <summary>
        /// Seconds passed to the manager's music fade-out.
        /// </summary>
        public float FadeOutTime = 0.25f;
        
        public void PlayMusic(string key)
        {
            AudioManager._Instance.PlayMusic(key);
        }
        public void PlayMusicAtCurrentTime(string key)
        {
            AudioManager._Instance.PlayMusicAtCurrentTime(key);
        }
        public void PlaySFX(string key)
        {
            AudioManager._Instance.PlaySFX(key);
        }
        
        public void FadeOutMusic()
        {
            AudioManager._Instance.FadeOutMusic(FadeOutTime);
        }
    }
}
