// Stand-in for Eflatun.SceneReference's SceneReference (no Unity editor here): a serialized scene name.
using System;
using UnityEngine;

namespace Eflatun.SceneReference
{
    [Serializable]
    public class SceneReference
    {
        [SerializeField] private string sceneName;

        public string Name => sceneName;

        /// <summary>A reference to the scene file at that path ("Assets/Scenes/Intro.unity" names "Intro").</summary>
        public static SceneReference FromScenePath(string scenePath)
            => new SceneReference { sceneName = System.IO.Path.GetFileNameWithoutExtension(scenePath) };
    }
}
