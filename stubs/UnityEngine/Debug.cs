// Stand-in for the Unity engine: the engine's console (UnityEngine.Debug). Messages go to
// standard output and to the log callback registered with Application.RegisterLogCallback.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, LogType has no Assert value (1), the context argument is dropped, only
    /// LogException passes a stack trace to the callback, and DrawLine and DrawRay draw nothing.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        static void Write(object message, string stackTrace, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(text);
            Application.CallLogCallback(text, stackTrace, type);
        }

        public static void Log(object message) { Write(message, "", LogType.Log); }
        public static void Log(object message, Object context) { Write(message, "", LogType.Log); }
        public static void LogWarning(object message) { Write(message, "", LogType.Warning); }
        public static void LogWarning(object message, Object context) { Write(message, "", LogType.Warning); }
        public static void LogError(object message) { Write(message, "", LogType.Error); }
        public static void LogError(object message, Object context) { Write(message, "", LogType.Error); }
        public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
