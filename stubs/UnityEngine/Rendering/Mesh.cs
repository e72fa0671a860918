// Stand-in for UnityEngine.Mesh (engine stand-in; no Unity here): vertex data held, nothing drawn.
namespace UnityEngine
{
    public partial class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }
}
