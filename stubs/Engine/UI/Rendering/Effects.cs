// Stand-in for the game engine's ParticleSystem, Light, Skybox and RenderSettings: plain holders of
// their state (a particle system only knows whether it is playing). Nothing is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_Playing;
        bool m_Paused;

        public bool isPlaying
        {
            get { return m_Playing && !m_Paused; }
        }

        public bool isPaused
        {
            get { return m_Paused; }
        }

        public bool isStopped
        {
            get { return !m_Playing; }
        }

        public void Play(bool withChildren = true)
        {
            m_Playing = true;
            m_Paused = false;
            if (withChildren)
            {
                ForChildren(p => p.Play(false));
            }
        }

        public void Stop(bool withChildren = true)
        {
            m_Playing = false;
            m_Paused = false;
            if (withChildren)
            {
                ForChildren(p => p.Stop(false));
            }
        }

        public void Pause(bool withChildren = true)
        {
            if (m_Playing)
            {
                m_Paused = true;
            }
            if (withChildren)
            {
                ForChildren(p => p.Pause(false));
            }
        }

        public void Clear(bool withChildren = true)
        {
        }

        void ForChildren(System.Action<ParticleSystem> action)
        {
            foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (!ReferenceEquals(child, this))
                {
                    action(child);
                }
            }
        }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static bool fog { get; set; }
    }
}
