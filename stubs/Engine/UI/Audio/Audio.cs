// Stand-in for the game engine's AudioSource and AudioClip: no sound. A source "plays"
// for its clip's length on the game clock (Time.time; forever when looping), which isPlaying reports.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip()
        {
        }

        // Seconds; a placeholder clip is 0 long unless made with Create.
        public float length { get; internal set; }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f
            };
        }
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        bool m_Paused;
        float m_StartTime;
        float m_PausedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        // Stand-in specific: the clips given to PlayOneShot, in order (for tests).
        public System.Collections.Generic.List<AudioClip> OneShots { get; } = new System.Collections.Generic.List<AudioClip>();

        public bool isPlaying
        {
            get { return m_Playing && !m_Paused && (loop || Elapsed() < Duration()); }
        }

        public float time
        {
            get
            {
                if (!m_Playing)
                {
                    return 0f;
                }
                float d = Duration();
                float e = Elapsed();
                return loop && d > 0f ? e % d : Mathf.Min(e, d);
            }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (m_Playing && !m_Paused)
            {
                m_Paused = true;
                m_PausedAt = Time.time;
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        /// <summary>
        /// Here volumeScale is ignored, and the clip is only added to OneShots without changing
        /// isPlaying or time. The engine instead plays the clip mixed at volume times volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null)
            {
                OneShots.Add(clip);
            }
        }

        float Elapsed()
        {
            return (m_Paused ? m_PausedAt : Time.time) - m_StartTime;
        }

        float Duration()
        {
            return clip != null && pitch != 0f ? clip.length / Mathf.Abs(pitch) : 0f;
        }
    }
}
