// Stand-in for Unity's UnityEngine.Debug and UnityException (engine host, not rebuilt): log lines go to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        /// <summary>
        /// The context argument goes nowhere in this stub, while Unity uses it to highlight that
        /// object in the Editor.
        /// </summary>
        static void Write(string level, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_Lock)
            {
                if (level == null) Console.Out.WriteLine(text);
                else Console.Error.WriteLine(level + text);
            }
        }

        public static void Log(object message) { Write(null, message, null); }
        public static void LogWarning(object message) { Write("Warning: ", message, null); }
        public static void LogError(object message) { Write("Error: ", message, null); }
        public static void LogException(Exception exception) { Write("Exception: ", exception, null); }
        public static void LogException(Exception exception, Object context) { Write("Exception: ", exception, context); }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
