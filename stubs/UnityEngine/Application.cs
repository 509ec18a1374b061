// Stand-in for the Unity engine: UnityEngine.Application, the running program: its data folders (the host
// sets them), platform, scene loading (no scene is written: a load brings in nothing but what the host
// gives in sceneContents) and the log callback.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        Chinese = 6, English = 10, Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback logCallback;

        /// <summary>
        /// The stand-in's own (host and tests only): scenes are not written, so a host may give the
        /// objects a scene holds as a function that creates them when the scene of that name loads.
        /// </summary>
        public static readonly Dictionary<string, Action> sceneContents = new Dictionary<string, Action>();
        static string dataPathValue, persistentDataPathValue, temporaryCachePathValue, streamingAssetsPathValue;

        public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }

        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            logCallback?.Invoke(condition, stackTrace, type);
        }

        /// <summary>The stand-in's own: runs one frame of the engine loop (host and tests only).</summary>
        public static void RunFrame(float deltaTime = 1f / 30f) { Engine.RunFrame(deltaTime); }

        /// <summary>
        /// Unity fixes dataPath by the build; this stub walks up from the working directory, then
        /// the app base folder, to the first folder holding 003_Interactivity, else answers the
        /// working directory.
        /// </summary>
        public static string dataPath { get { return dataPathValue ?? (dataPathValue = FindDataPath()); } set { dataPathValue = value; } }
        public static string streamingAssetsPath { get { return streamingAssetsPathValue ?? Path.Combine(dataPath, "StreamingAssets"); } set { streamingAssetsPathValue = value; } }
        public static string persistentDataPath
        {
            get { return persistentDataPathValue ?? (persistentDataPathValue = CreatedFolder(Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent"))); }
            set { persistentDataPathValue = value; }
        }
        public static string temporaryCachePath
        {
            get { return temporaryCachePathValue ?? (temporaryCachePathValue = CreatedFolder(Path.Combine(Path.GetTempPath(), "UnityStandIn", "cache"))); }
            set { temporaryCachePathValue = value; }
        }

        static string CreatedFolder(string path) { Directory.CreateDirectory(path); return path; }

        static string FindDataPath()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var candidate = Path.Combine(dir.FullName, "003_Interactivity");
                    if (Directory.Exists(candidate)) return candidate;
                }
            return Directory.GetCurrentDirectory();
        }

        public static RuntimePlatform platform
        {
            get
            {
                // This stub picks the value from the host OS and never answers Android or
                // IPhonePlayer, so Unibiller.BillingPlatform gives MacAppStore on macOS and
                // UnityEditor elsewhere.
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;

        public static int loadedLevel { get; private set; }

        public static void LoadLevel(string name) { Engine.endOfFrameActions += () => Load(name, false); }
        public static void LoadLevelAdditive(string name) { Engine.endOfFrameActions += () => Load(name, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return LoadAsync(name, true); }

        static AsyncOperation LoadAsync(string name, bool additive)
        {
            var operation = new AsyncOperation();
            Engine.endOfFrameActions += () => { Load(name, additive); operation.done = true; };
            return operation;
        }

        static void Load(string name, bool additive)
        {
            Engine.LoadScene(additive);
            Action content;
            if (sceneContents.TryGetValue(name, out content)) content();
            if (additive) return;
            Engine.CallOnAll("OnLevelWasLoaded", loadedLevel);
        }

        /// <summary>
        /// Empty in this stub; Unity opens the URL.
        /// </summary>
        public static void OpenURL(string url) { }
        public static void Quit()
        {
            // Unlike Unity, this stub only calls OnApplicationQuit, and the program keeps running.
            Engine.CallOnAll("OnApplicationQuit");
        }
    }
}
