// Stand-in for UnityEngine's Debug: log lines go to standard output, from any thread.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Writes each message as one prefixed line to standard output, not to Unity's console with
    /// stack traces.
    /// </summary>
    public static class Debug
    {
        static readonly object s_Lock = new object();

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write("", string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write("[Warning] ", message);
        }

        public static void LogError(object message)
        {
            Write("[Error] ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("[Exception] ", exception);
        }

        static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_Lock)
            {
                Console.Out.WriteLine(prefix + text);
                Console.Out.Flush();
            }
        }
    }
}
