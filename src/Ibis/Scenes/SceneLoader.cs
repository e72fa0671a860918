using Eflatun.SceneReference;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Ibis.Scenes
{
    /// <summary>
    /// Loads scenes asynchronously and tells listeners, by the scene's name, when a load is done.
    /// It survives scene loads, so it is still there to raise OnSceneLoaded.
    /// </summary>
    public class SceneLoader : MonoBehaviour
    {
        /// <summary>
        /// The first instance keeps the slot and is kept across loads; a later duplicate destroys
        /// its own GameObject in Awake.
        /// </summary>
        public static SceneLoader _Instance;

        public UnityEvent<string> OnSceneLoaded;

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
        /// Replaces the open scenes with this one; a scene missing from the build raises nothing.
        /// </summary>
        public void LoadSceneAsync(SceneReference scene)
        {
            string sceneName = scene.Name;
            AsyncOperation load = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
            if (load != null)
            {
                load.completed += operation => OnSceneLoaded.Invoke(sceneName);
            }
        }
    }
}
