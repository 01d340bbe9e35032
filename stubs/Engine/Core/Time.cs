// Stand-in for the game engine's Time (UnityEngine): game time advances by a fixed step per frame
// (EngineLoop.FixedDeltaTime, scaled by timeScale).
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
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

        public static float time
        {
            get { return (float)timeD; }
        }

        public static float timeScale
        {
            get { return m_TimeScale; }
            set { m_TimeScale = Math.Max(0f, value); }
        }

        public static int frameCount { get; internal set; }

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
