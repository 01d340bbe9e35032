// Stand-in for the game engine's ParticleSystem and Skybox: plain holders of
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

        /// <summary>
        /// The body is empty because no particles are kept; Unity's Clear removes the live
        /// particles.
        /// </summary>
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

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }
}
