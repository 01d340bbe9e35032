// Stand-in for the game engine's Material and Shader: a shader name, a property table (floats, ints,
// colors, vectors, textures), keywords, tags and render queue, kept as the code sets them. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        Shader(string name)
        {
            this.name = name;
        }

        // Every name is known here: the same Shader object per name.
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            // Unity returns null for a name that no shader has. Here a new Shader is made and
            // cached instead, so an unknown name never gives null.
            if (!s_Shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader(name);
                s_Shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, string> m_Tags = new Dictionary<string, string>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        int m_RenderQueue = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Tags = new Dictionary<string, string>(source.m_Tags);
            m_Keywords = new HashSet<string>(source.m_Keywords);
            m_RenderQueue = source.m_RenderQueue;
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        // -1 means "the shader's queue" (2000, geometry).
        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : 2000; }
            set { m_RenderQueue = value; }
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }

        public void SetInt(string name, int value) { m_Floats[name] = value; }

        public int GetInt(string name) { return (int)GetFloat(name); }

        // White until set, like a fresh material's tint.
        public void SetColor(string name, Color value) { m_Colors[name] = value; }

        public Color GetColor(string name) { return m_Colors.TryGetValue(name, out Color v) ? v : Color.white; }

        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }

        public Vector4 GetVector(string name) { return m_Vectors.TryGetValue(name, out Vector4 v) ? v : Vector4.zero; }

        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }

        public Texture GetTexture(string name) { return m_Textures.TryGetValue(name, out Texture v) ? v : null; }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }

        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
    }
}
