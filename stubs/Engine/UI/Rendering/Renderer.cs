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
