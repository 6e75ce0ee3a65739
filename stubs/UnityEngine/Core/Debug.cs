// Stand-in for UnityEngine.Debug: each log call prints one line to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// This stub ignores context; in Unity it picks the object the Editor console highlights.
        /// </summary>
        public static void Log(object message, Object context = null)
        {
            Write("", message, LogType.Log);
        }

        public static void LogWarning(object message, Object context = null)
        {
            Write("Warning: ", message, LogType.Warning);
        }

        public static void LogError(object message, Object context = null)
        {
            Write("Error: ", message, LogType.Error);
        }

        public static void LogException(Exception exception, Object context = null)
        {
            Write("Exception: ", exception, LogType.Exception);
        }

        static void Write(string prefix, object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(prefix + text);
            Application.Logged(text, type);
        }
    }
}
