// Stand-in for the game engine's Time (UnityEngine): game time advances by a fixed step per frame
// (EngineLoop.FixedDeltaTime, scaled by timeScale); realtimeSinceStartup is the wall clock.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static double timeD;
        internal static double unscaledTimeD;
        private static float m_TimeScale = 1f;

        /// <summary>Seconds the current frame advances (the fixed step times timeScale).</summary>
        public static float deltaTime
        {
            get { return (float)(EngineLoop.FixedDeltaTime * m_TimeScale); }
        }

        public static float unscaledDeltaTime
        {
            get { return EngineLoop.FixedDeltaTime; }
        }

        public static float smoothDeltaTime
        {
            get { return deltaTime; }
        }

        public static float fixedDeltaTime
        {
            get { return EngineLoop.FixedDeltaTime; }
            set { EngineLoop.FixedDeltaTime = value; }
        }

        public static float time
        {
            get { return (float)timeD; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledTimeD; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(timeD - EngineLoop.LevelLoadTime); }
        }

        public static float timeScale
        {
            get { return m_TimeScale; }
            set { m_TimeScale = Math.Max(0f, value); }
        }

        public static int frameCount { get; internal set; }

        public static float realtimeSinceStartup
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }

        internal static void Advance()
        {
            timeD += deltaTime;
            unscaledTimeD += unscaledDeltaTime;
            frameCount++;
        }

        internal static void ResetClock()
        {
            timeD = 0;
            unscaledTimeD = 0;
            frameCount = 0;
            m_TimeScale = 1f;
        }
    }
}
