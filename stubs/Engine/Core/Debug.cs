// Stand-in for the game engine's Debug (UnityEngine): log lines go to the console (stdout for
// Log/LogWarning unless EngineSettings.Quiet, stderr for errors and exceptions).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void Log(object message, Object context)
        {
            Write("Log", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception", exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            Write("Exception", exception);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write("Assert", "Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write("Assert", message);
            }
        }

        private static void Write(string level, object message)
        {
            string text = "[" + level + "] " + (message == null ? "Null" : message.ToString());
            if (level == "Log" || level == "Warning")
            {
                if (!EngineSettings.Quiet)
                {
                    Console.WriteLine(text);
                }
            }
            else
            {
                Console.Error.WriteLine(text);
            }
        }
    }
}
