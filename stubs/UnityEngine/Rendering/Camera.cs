// Stand-in for UnityEngine.Camera (engine stand-in; no Unity here): nothing renders, a camera holds
// its lens and culling values; Camera.main is found among the world's cameras.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [field: SerializeField] public float fieldOfView { get; set; } = 60f;
        [field: SerializeField] public bool orthographic { get; set; }
        [field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
        [field: SerializeField] public float farClipPlane { get; set; } = 1000f;
        [field: SerializeField] public float depth { get; set; }
        /// <summary>Layers drawn: -1 is every layer.</summary>
        [field: SerializeField] public int cullingMask { get; set; } = -1;

        /// <summary>The first enabled camera, on an active object, tagged "MainCamera".</summary>
        public static Camera main
            => FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }
}
