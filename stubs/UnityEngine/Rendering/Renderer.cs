// Stand-in for UnityEngine.Renderer, MeshRenderer, SpriteRenderer and MeshFilter (engine stand-in;
// no Unity here): nothing is drawn, the components hold their materials, sprite, sorting and mesh.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials;
        /// <summary>Materials this renderer owns (made by .material/.materials or assigned there): never copied again.</summary>
        private readonly HashSet<Material> owned = new HashSet<Material>();

        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = (Material[])(value ?? new Material[0]).Clone();
        }

        /// <summary>As in Unity, reading it gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get => m_Materials.Length > 0 ? materials[0] : null;
            set
            {
                sharedMaterial = value;
                owned.Add(value);
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Material m = m_Materials[i];
                    if (m == null || owned.Contains(m)) continue;
                    m_Materials[i] = new Material(m) { name = m.name + " (Instance)" };
                    owned.Add(m_Materials[i]);
                }
                return (Material[])m_Materials.Clone();
            }
            set
            {
                sharedMaterials = value;
                owned.UnionWith(m_Materials);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public bool flipX { get; set; }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        private Mesh instance;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }

        /// <summary>As in Unity, reading it gives this filter its own copy of the shared mesh (a new mesh if none).</summary>
        public Mesh mesh
        {
            get
            {
                if (instance == null || m_Mesh != instance) instance = m_Mesh = m_Mesh != null ? m_Mesh.Copy() : new Mesh();
                return instance;
            }
            set => instance = m_Mesh = value;
        }
    }
}
