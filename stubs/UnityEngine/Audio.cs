// Stand-in for the Unity engine: audio. Nothing is heard.
namespace UnityEngine
{
    public sealed class AudioSettings
    {
        public static double dspTime { get { return Time.realtimeSinceStartup; } }
    }
}
