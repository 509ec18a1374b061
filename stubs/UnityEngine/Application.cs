// Stand-in for the Unity engine: UnityEngine.Application.
namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback logCallback;

        public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }

        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            logCallback?.Invoke(condition, stackTrace, type);
        }
    }
}
