// Stand-in for UnityEngine.Gizmos (engine stand-in; no Unity here): editor drawing, so the calls
// keep the colour and draw nothing.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
