// Stand-in for the Unity engine: device and download classes (Android Java bridge, the asset-bundle cache,
// WWW). There is no Android runtime and no asset bundle: Java calls return defaults (a call typed as a
// Java object returns an empty Java object, as the device's activity and services exist) and bundle
// downloads finish with an error.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(); }
        public void Dispose() { }
        static T Answer<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(null) : default(T); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
        public static bool IsVersionCached(string url, int version) { return false; }
    }

    public sealed class AssetBundle : Object
    {
        public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { done = true }; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url) { error = "WWW: the engine stand-in downloads nothing (" + url + ")"; }

        public string error { get; }
        public bool isDone { get { return true; } }
        public AssetBundle assetBundle { get { return null; } }
        public override bool keepWaiting { get { return !isDone; } }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }
        public void Dispose() { }
    }
}
