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
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Unknown = 42
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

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
        public static void RegisterLogCallbackThreaded(LogCallback handler) { logCallback = handler; }

        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            logCallback?.Invoke(condition, stackTrace, type);
        }

        /// <summary>The stand-in's own: runs one frame of the engine loop (host and tests only).</summary>
        public static void RunFrame(float deltaTime = 1f / 30f) { Engine.RunFrame(deltaTime); }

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
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isLoadingLevel { get; private set; }
        public static string version { get; set; } = "1.0";
        public static string unityVersion { get { return "5.0.0f1"; } }
        public static string bundleIdentifier { get; set; } = "";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static bool isQuitting { get; private set; }

        public static int loadedLevel { get; private set; }
        public static string loadedLevelName { get; private set; } = "";
        public static int levelCount { get { return 1; } }

        public static void LoadLevel(string name) { Engine.endOfFrameActions += () => Load(name, false); }
        public static void LoadLevel(int index) { LoadLevel(index.ToString()); }
        public static void LoadLevelAdditive(string name) { Engine.endOfFrameActions += () => Load(name, true); }
        public static void LoadLevelAdditive(int index) { LoadLevelAdditive(index.ToString()); }
        public static AsyncOperation LoadLevelAsync(string name) { return LoadAsync(name, false); }
        public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(index.ToString()); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return LoadAsync(name, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(int index) { return LoadLevelAdditiveAsync(index.ToString()); }

        static AsyncOperation LoadAsync(string name, bool additive)
        {
            var operation = new AsyncOperation();
            isLoadingLevel = true;
            Engine.endOfFrameActions += () => { Load(name, additive); operation.done = true; };
            return operation;
        }

        static void Load(string name, bool additive)
        {
            isLoadingLevel = false;
            Engine.LoadScene(additive);
            Action content;
            if (sceneContents.TryGetValue(name, out content)) content();
            if (additive) return;
            loadedLevelName = name;
            Time.LevelLoaded();
            Engine.CallOnAll("OnLevelWasLoaded", loadedLevel);
        }

        public static void OpenURL(string url) { }
        public static void Quit()
        {
            isQuitting = true;
            Engine.CallOnAll("OnApplicationQuit");
        }
        public static void CaptureScreenshot(string filename) { }
        public static bool CanStreamedLevelBeLoaded(string levelName) { return true; }
    }
}
