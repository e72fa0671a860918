// Stand-in for UnityEngine.Mesh (engine stand-in; no Unity here): vertex data held, nothing drawn;
// bounds and normals are computed from it.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private Vector3[] normalArray = new Vector3[0];
        private Vector2[] uvArray = new Vector2[0];
        private int[] triangleArray = new int[0];

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get => (Vector3[])vertexArray.Clone();
            set => vertexArray = (Vector3[])(value ?? new Vector3[0]).Clone();
        }

        public Vector3[] normals
        {
            get => (Vector3[])normalArray.Clone();
            set => normalArray = (Vector3[])(value ?? new Vector3[0]).Clone();
        }

        public Vector2[] uv
        {
            get => (Vector2[])uvArray.Clone();
            set => uvArray = (Vector2[])(value ?? new Vector2[0]).Clone();
        }

        /// <summary>Assigning triangles recalculates the bounds, as in Unity; out-of-range indices are refused.</summary>
        public int[] triangles
        {
            get => (int[])triangleArray.Clone();
            set
            {
                int[] tris = value ?? new int[0];
                if (tris.Length % 3 != 0 || System.Array.Exists(tris, i => i < 0 || i >= vertexArray.Length))
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
                triangleArray = (int[])tris.Clone();
                RecalculateBounds();
            }
        }

        /// <summary>
        /// The submesh index is ignored in this stub and the whole mesh gets these triangles; Unity
        /// sets only the triangles of that submesh.
        /// </summary>
        public void SetTriangles(int[] tris, int submesh) => triangles = tris;
        public void SetTriangles(List<int> tris, int submesh) => triangles = tris.ToArray();

        public void Clear()
        {
            vertexArray = new Vector3[0];
            normalArray = new Vector3[0];
            uvArray = new Vector2[0];
            triangleArray = new int[0];
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0)
            {
                bounds = default;
                return;
            }
            var b = new Bounds(vertexArray[0], Vector3.zero);
            foreach (Vector3 v in vertexArray) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Each vertex gets the area-weighted sum of its triangles' normals (clockwise winding faces front).</summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[vertexArray.Length];
            for (int t = 0; t + 2 < triangleArray.Length; t += 3)
            {
                int a = triangleArray[t], b = triangleArray[t + 1], c = triangleArray[t + 2];
                Vector3 face = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
                sums[a] += face;
                sums[b] += face;
                sums[c] += face;
            }
            for (int i = 0; i < sums.Length; i++) sums[i] = sums[i].normalized;
            normalArray = sums;
        }

        /// <summary>The copy MeshFilter.mesh makes of a shared mesh.</summary>
        internal Mesh Copy() => new Mesh
        {
            name = name + " Instance",
            vertexArray = vertexArray,
            normalArray = normalArray,
            uvArray = uvArray,
            triangleArray = triangleArray,
            bounds = bounds,
        };
    }
}
