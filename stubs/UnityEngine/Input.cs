// Stand-in for the Unity engine: input. No device is attached: no key, button or touch is ever down.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27, T = 116, Z = 122
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
    }

    public enum TouchScreenKeyboardType { NamePhonePad = 6 }

    public sealed class TouchScreenKeyboard
    {
        public static bool visible { get { return false; } }
        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; private set; }
        public bool wasCanceled { get; private set; }

        /// <summary>
        /// The returned keyboard never finishes: done and wasCanceled stay false, where Unity sets
        /// them once the user closes it.
        /// </summary>
        public static TouchScreenKeyboard Open(string text) { return new TouchScreenKeyboard { text = text, active = true }; }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return Open(text); }
    }
}
