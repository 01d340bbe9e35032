// Stand-in for the game engine's Renderer, MeshRenderer and SkinnedMeshRenderer: hold materials, the
// enabled switch and sorting. Reading .material gives this renderer its own copy of the shared
// material (once), as in the engine. Nothing is drawn.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Which renderer a material copy was made for (kept outside the fields, which clones copy).
        static readonly ConditionalWeakTable<Material, Renderer> s_Instances = new ConditionalWeakTable<Material, Renderer>();

        [SerializeField] Material[] m_Materials = new Material[0];
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool receiveShadows { get; set; } = true;

        public bool isVisible
        {
            get { return m_Enabled && gameObject.activeInHierarchy; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // A renderer without any material gets a default one (the engine would show its error shader).
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null)
                {
                    sharedMaterial = new Material(Shader.Find("Standard"));
                    s_Instances.AddOrUpdate(m_Materials[0], this);
                }
                m_Materials[0] = Own(m_Materials[0]);
                return m_Materials[0];
            }
            set
            {
                sharedMaterial = value;
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    if (m_Materials[i] != null)
                    {
                        m_Materials[i] = Own(m_Materials[i]);
                    }
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        // A unit box at the object, scaled by it (meshes are not modelled).
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            }
        }

        Material Own(Material shared)
        {
            if (s_Instances.TryGetValue(shared, out Renderer owner) && ReferenceEquals(owner, this))
            {
                return shared;
            }
            Material copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            s_Instances.AddOrUpdate(copy, this);
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
