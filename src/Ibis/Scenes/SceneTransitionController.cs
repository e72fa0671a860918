using Eflatun.SceneReference;
using UnityEngine;

namespace Ibis.Scenes
{
    /// <summary>
    /// Entry point for moving to another scene: optionally fades the music out, then lets the
    /// ScreenRenderer freeze the current frame on screen while SceneLoader loads the scene.
    /// </summary>
    public class SceneTransitionController : MonoBehaviour
    {
        /// <summary>
        /// The first instance keeps the slot and is kept across loads; a later duplicate destroys
        /// its own GameObject in Awake.
        /// </summary>
        public static SceneTransitionController _Instance;

        void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
                DontDestroyOnLoad(this.gameObject);
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// The music fade uses AudioManager's default fade time and runs on while the scene loads.
        /// </summary>
        public void LoadScene(SceneReference scene, bool fadeMusic)
        {
            // Qualified, as the global AudioManager is the first-person game's FMOD one.
            if (fadeMusic && Ibis.Audio.AudioManager._Instance != null)
            {
                Ibis.Audio.AudioManager._Instance.FadeOutMusic();
            }

            ScreenRenderer._Instance.CaptureImage(scene);
        }
    }
}
