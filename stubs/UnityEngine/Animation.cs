// Stand-in for the Unity engine: Animation and Animator. Nothing moves: clips are kept by name, animator
// parameters are kept and read back, and nothing is ever playing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, nothing ever animates here: Play and CrossFade advance no time, so code that
    /// waits for a clip or animator state to end sees it ended at once.
    /// </summary>
    public enum WrapMode { ClampForever = 8 }
    public enum PlayMode { StopAll = 4 }
    public enum AnimatorCullingMode { }
    public enum AnimatorUpdateMode { Normal = 0 }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float normalizedTime { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        readonly List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }
        /// <summary>
        /// This is always false, so a loop that waits on isPlaying ends at once; Unity returns true
        /// while a clip plays.
        /// </summary>
        public bool isPlaying { get { return false; } }

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

        public bool Play() { return clip != null; }
        public bool Play(string animation) { return this[animation] != null; }
        public bool Play(string animation, PlayMode mode) { return Play(animation); }
        public void CrossFade(string animation, float fadeLength) { }
        public void Stop() { }
        public void Stop(string name) { }
        public void Rewind() { }
        public bool IsPlaying(string name) { return false; }
        public AnimationClip GetClip(string name) { return this[name]?.clip; }
        public void AddClip(AnimationClip clip, string newName) { RemoveClip(newName); states.Add(new AnimationState { clip = clip, name = newName }); }
        public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimationClip this[string name] { get { overrides.TryGetValue(name, out var clip); return clip; } set { overrides[name] = value; } }
    }

    public sealed class Avatar : Object
    {
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        public int nameHash { get { return hash; } }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) { return Animator.StringToHash(name) == hash; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        int currentState;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }

        public static int StringToHash(string name) { unchecked { int h = 0; foreach (char c in name ?? "") h = h * 31 + c; return h; } }

        T Get<T>(int id) { return parameters.TryGetValue(id, out var v) && v is T t ? t : default(T); }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { parameters[id] = true; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { parameters[id] = false; }
        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }

        public void Play(string stateName) { Play(StringToHash(stateName)); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName)); }
        public void Play(int stateNameHash) { currentState = stateNameHash; }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Play(stateNameHash); }
        /// <summary>
        /// Unlike Unity, the layer is ignored, length is 0 and normalizedTime is always 1, so the
        /// state set by the last Play reads as finished on its first check.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { hash = currentState, normalizedTime = 1f }; }
        public void Update(float deltaTime) { }
        public void SetLookAtWeight(float weight) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
    }
}
