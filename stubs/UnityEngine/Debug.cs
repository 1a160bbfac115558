// Stand-in for UnityEngine.Debug: log calls raise Application.logMessageReceived; drawing is a no-op.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message)
        {
            Application.RaiseLog(Text(message), "", LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.RaiseLog(Text(message), "", LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.RaiseLog(Text(message), Environment.StackTrace, LogType.Error);
        }

        internal static void LogException(Exception exception)
        {
            string text = exception.GetType().Name + ": " + exception.Message;
            Application.RaiseLog(text, exception.StackTrace ?? "", LogType.Exception);
        }

        /// <summary>
        /// DrawRay draws nothing in this stub, unlike Unity, which draws the ray in the Scene view
        /// for the duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }
    }
}
