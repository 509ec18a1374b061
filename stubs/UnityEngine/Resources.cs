// Stand-in for the Unity engine: Resources and TextAsset. Text assets are read from
// Application.dataPath/Resources (the file as named, or with .txt/.json/.bytes). Prefabs are not written:
// a load that asks for a GameObject (or any object) where no text asset is gets a blank prefab of that
// name, which callers instantiate. Art, sounds and animations are not written either: their loads answer null,
// but a material load gets a blank material, which callers paint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }

        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] extensions = { "", ".txt", ".json", ".bytes" };
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        static GameObject LoadPrefab(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (!prefabs.TryGetValue(path, out var prefab) || prefab == null)
                prefabs[path] = prefab = new GameObject(Path.GetFileName(path), true);
            return prefab;
        }

        static TextAsset LoadText(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string basePath = Path.Combine(Application.dataPath, "Resources", path);
            foreach (var extension in extensions)
            {
                string file = basePath + extension;
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file), Path.GetFileName(path));
            }
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object text = systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) ? LoadText(path) : null;
            if (text == null && systemTypeInstance.IsAssignableFrom(typeof(GameObject))) return LoadPrefab(path);
            if (systemTypeInstance == typeof(Material)) return new Material((Shader)null) { name = Path.GetFileName(path) };
            return text;
        }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static T[] LoadAll<T>(string path) where T : Object { var one = Load<T>(path); return one == null ? new T[0] : new[] { one }; }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { loaded = Load(path, type), done = true }; }
        public static Object GetBuiltinResource(Type type, string path) { return null; }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.FindAllObjects(type).ToArray(); }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Engine.FindAllObjects(typeof(T)).Cast<T>().ToArray(); }
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
    }
}
