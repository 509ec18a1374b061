// Stand-in for the Unity engine: the engine's own loop. It keeps the live objects, calls the scripts'
// messages in the engine's order, runs coroutines and Invokes on the stand-in's clock and destroys
// objects at the end of the frame. Application.RunFrame runs one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        class InvokeEntry { public MonoBehaviour owner; public string methodName; public float due; public float repeatRate; }

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static Action endOfFrameActions;

        internal static IEnumerable<GameObject> GameObjects { get { return gameObjects.Where(g => !g.destroyed).ToList(); } }

        internal static void Register(GameObject gameObject) { gameObjects.Add(gameObject); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (type == typeof(GameObject)) return gameObjects.Where(g => !g.destroyed && g.activeInHierarchy).ToList();
            return gameObjects.Where(g => !g.destroyed && g.activeInHierarchy)
                .SelectMany(g => g.components)
                .Where(c => !c.destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled))
                .Cast<Object>().ToList();
        }

        internal static IEnumerable<Object> FindAllObjects(Type type)
        {
            return gameObjects.Where(g => !g.destroyed).Cast<Object>()
                .Concat(gameObjects.Where(g => !g.destroyed).SelectMany(g => g.components).Where(c => !c.destroyed))
                .Where(type.IsInstanceOfType).ToList();
        }

        // ---- messages found by reflection ----

        // argumentType, when given, picks the overload whose parameter takes an argument of that type.
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount = 0, Type argumentType = null)
        {
            var key = (type, name + "/" + parameterCount + "/" + argumentType);
            if (methodCache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition
                        && (argumentType == null || m.GetParameters()[0].ParameterType.IsAssignableFrom(argumentType)));
            methodCache[key] = found;
            return found;
        }

        internal static object CallMessage(object target, string name)
        {
            var method = FindMethod(target.GetType(), name);
            if (method == null) return null;
            return Call(method, target, null);
        }

        static object Call(MethodInfo method, object target, object[] arguments)
        {
            try
            {
                return method.Invoke(method.IsStatic ? null : target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static void CallLifecycle(MonoBehaviour behaviour, string name)
        {
            var result = CallMessage(behaviour, name);
            if (result is IEnumerator routine && !behaviour.destroyed) StartCoroutine(behaviour, routine, null);
        }

        internal static void SendMessage(IEnumerable<GameObject> targets, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var gameObject in targets.ToList())
            {
                foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (behaviour.destroyed) continue;
                    var withArgument = FindMethod(behaviour.GetType(), methodName, 1);
                    var without = FindMethod(behaviour.GetType(), methodName, 0);
                    if (withArgument != null && (value != null || without == null)) { received = true; Call(withArgument, behaviour, new[] { value }); }
                    else if (without != null) { received = true; Call(without, behaviour, null); }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- serialized fields ----

        // The engine's serializer never leaves a serialized field null: strings become "", arrays and
        // lists empty, and [Serializable] classes (UnityEvent, AnimationCurve, the game's own) new
        // instances. A component added at run time gets the same.
        internal static void InitializeSerializedFields(object target, int depth = 0)
        {
            // This stub stops filling nested serializable classes after eight levels of nesting
            // (depth 0 through 7), while Unity's serializer goes down to ten levels. A deeper
            // class field is left null here.
            if (depth > 7) return;
            for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(ScriptableObject) && type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || field.GetValue(target) != null) continue;
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) continue;
                    var value = DefaultSerializedValue(field.FieldType);
                    if (value == null) continue;
                    field.SetValue(target, value);
                    if (!(value is string) && !(value is Array) && !(value is System.Collections.IList)) InitializeSerializedFields(value, depth + 1);
                }
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && !type.IsGenericTypeDefinition && type.GetConstructor(Type.EmptyTypes) != null && type.Namespace?.StartsWith("System") != true;
        }

        static bool IsSerializableElement(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || (type.IsValueType && (type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace == "UnityEngine")) || IsSerializableClass(type);
        }

        static object DefaultSerializedValue(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray && type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType())) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableElement(type.GetGenericArguments()[0])) return Activator.CreateInstance(type);
            if (IsSerializableClass(type)) return Activator.CreateInstance(type);
            return null;
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                InitializeSerializedFields(behaviour);
                behaviours.Add(behaviour);
                Refresh(behaviour);
            }
        }

        internal static void Refresh(Behaviour component)
        {
            if (!(component is MonoBehaviour behaviour) || behaviour.destroyed || behaviour.gameObject == null) return;
            bool active = behaviour.gameObject.activeInHierarchy;
            if (!behaviour.awakened && active)
            {
                behaviour.awakened = true;
                CallLifecycle(behaviour, "Awake");
                if (behaviour.destroyed) return;
            }
            bool shouldLive = behaviour.awakened && behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour.destroyed;
            if (shouldLive && !behaviour.live) { behaviour.live = true; CallLifecycle(behaviour, "OnEnable"); }
            else if (!shouldLive && behaviour.live) { behaviour.live = false; CallMessage(behaviour, "OnDisable"); }
        }

        internal static void SetActive(GameObject gameObject, bool value, bool force = false)
        {
            if (gameObject.activeSelfFlag == value && !force) return;
            var subtree = gameObject.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
            var wasActive = subtree.ToDictionary(g => g, g => g.activeInHierarchy);
            if (force) foreach (var g in subtree) wasActive[g] = !value;
            gameObject.activeSelfFlag = value;
            RefreshSubtree(subtree, wasActive);
        }

        internal static void ParentChanged(GameObject gameObject, bool wasActive)
        {
            var subtree = gameObject.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
            if (wasActive != gameObject.activeInHierarchy) RefreshSubtree(subtree, subtree.ToDictionary(g => g, g => wasActive && g.activeSelfFlag));
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
                if (!behaviour.destroyed && behaviour.awakened) CallMessage(behaviour, "OnTransformParentChanged");
        }

        static void RefreshSubtree(List<GameObject> subtree, Dictionary<GameObject, bool> wasActive)
        {
            foreach (var g in subtree)
            {
                if (g.destroyed || wasActive[g] == g.activeInHierarchy) continue;
                if (!g.activeInHierarchy)
                    foreach (var behaviour in g.components.OfType<MonoBehaviour>()) StopCoroutines(behaviour, c => true);
                foreach (var behaviour in g.components.OfType<MonoBehaviour>().ToList()) Refresh(behaviour);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject gameObject)
            {
                var subtree = gameObject.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
                var all = subtree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
                foreach (var behaviour in all) DisableForDestroy(behaviour);
                foreach (var behaviour in all) if (behaviour.awakened && !behaviour.destroyed) CallMessage(behaviour, "OnDestroy");
                var parent = gameObject.transform.parent;
                if (parent != null) parent.children.Remove(gameObject.transform);
                foreach (var g in subtree)
                {
                    foreach (var c in g.components) MarkDestroyed(c);
                    g.destroyed = true;
                    gameObjects.Remove(g);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    DisableForDestroy(behaviour);
                    if (behaviour.awakened && !behaviour.destroyed) CallMessage(behaviour, "OnDestroy");
                }
                component.gameObject?.components.Remove(component);
                MarkDestroyed(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DisableForDestroy(MonoBehaviour behaviour)
        {
            StopCoroutines(behaviour, c => true);
            CancelInvoke(behaviour, null);
            if (behaviour.live) { behaviour.live = false; CallMessage(behaviour, "OnDisable"); }
        }

        static void MarkDestroyed(Component component)
        {
            component.destroyed = true;
            if (component is MonoBehaviour behaviour)
            {
                behaviours.Remove(behaviour);
                StopCoroutines(behaviour, c => true);
                CancelInvoke(behaviour, null);
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject gameObject) return CloneGameObject(gameObject, parent, worldPositionStays, position, rotation);
            if (original is Component component)
            {
                var copy = CloneGameObject(component.gameObject, parent, worldPositionStays, position, rotation);
                int index = component.gameObject.components.IndexOf(component);
                return copy.components[index];
            }
            var clone = original.ShallowCopy();
            clone.name = original.name + "(Clone)";
            return clone;
        }

        static GameObject CloneGameObject(GameObject original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            var copies = new List<GameObject>();
            var root = CopyHierarchy(original, map, copies);
            root.name = original.name + "(Clone)";
            foreach (var copy in map.Values.OfType<Component>()) Remap(copy, map);
            var transform = root.transform;
            if (parent != null)
            {
                root.activeSelfFlag = false;
                transform.SetParent(parent, worldPositionStays);
                root.activeSelfFlag = original.activeSelfFlag;
            }
            if (position.HasValue) transform.position = position.Value;
            if (rotation.HasValue) transform.rotation = rotation.Value;
            foreach (var g in copies)
                foreach (var behaviour in g.components.OfType<MonoBehaviour>().ToList()) { behaviours.Add(behaviour); }
            foreach (var g in copies)
                foreach (var behaviour in g.components.OfType<MonoBehaviour>().ToList()) Refresh(behaviour);
            return root;
        }

        static GameObject CopyHierarchy(GameObject original, Dictionary<Object, Object> map, List<GameObject> copies)
        {
            var copy = (GameObject)original.ShallowCopyGameObject();
            map[original] = copy;
            copies.Add(copy);
            gameObjects.Add(copy);
            foreach (var component in original.components)
            {
                var c = component is Transform t ? t.CopyTransform() : (Component)component.ShallowCopy();
                c.gameObjectRef = copy;
                if (c is MonoBehaviour b) { b.awakened = false; b.started = false; b.live = false; ResetUnserializedFields(b); }
                copy.components.Add(c);
                map[component] = c;
            }
            foreach (Transform child in original.transform)
            {
                var childCopy = CopyHierarchy(child.gameObject, map, copies);
                childCopy.transform.AttachTo(copy.transform);
            }
            return copy;
        }

        // Instantiate copies what the engine serializes: the other fields of a behaviour's own classes
        // start as a new object's do.
        static void ResetUnserializedFields(MonoBehaviour copy)
        {
            object fresh = null;
            for (var type = copy.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) || field.IsDefined(typeof(NonSerializedAttribute), false))
                        field.SetValue(copy, field.GetValue(fresh = fresh ?? Activator.CreateInstance(copy.GetType(), true)));
        }

        static void Remap(Component copy, Dictionary<Object, Object> map)
        {
            if (copy is Transform) return;
            RemapFields(copy, typeof(Component), map);
        }

        // The engine copies the elements of an array of serializable classes too, with their references
        // into the copied hierarchy. Listeners added at run time are not serialized: a copy's events
        // start without them.
        static void RemapFields(object copy, Type stop, Dictionary<Object, Object> map)
        {
            for (var type = copy.GetType(); type != null && type != stop; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Object).IsAssignableFrom(field.FieldType))
                    {
                        if (field.GetValue(copy) is Object value && map.TryGetValue(value, out var mapped)) field.SetValue(copy, mapped);
                    }
                    else if (typeof(Events.UnityEventBase).IsAssignableFrom(field.FieldType))
                    {
                        if (field.GetValue(copy) is Events.UnityEventBase unityEvent) field.SetValue(copy, Activator.CreateInstance(unityEvent.GetType(), true));
                    }
                    else if (field.FieldType.IsArray && IsCopiedElement(field.FieldType.GetElementType()) && field.GetValue(copy) is Array array)
                    {
                        var newArray = (Array)array.Clone();
                        for (int i = 0; i < newArray.Length; i++)
                            if (newArray.GetValue(i) is Object value) { if (map.TryGetValue(value, out var mapped)) newArray.SetValue(mapped, i); }
                            else if (newArray.GetValue(i) is object element && IsCopiedElement(element.GetType()))
                            {
                                var elementCopy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(element, null);
                                RemapFields(elementCopy, typeof(object), map);
                                newArray.SetValue(elementCopy, i);
                            }
                        field.SetValue(copy, newArray);
                    }
                }
        }

        static bool IsCopiedElement(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) || (type.IsClass && type.IsSerializable && type.Assembly != typeof(object).Assembly);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, string methodName, object value)
        {
            var method = FindMethod(owner.GetType(), methodName, value == null ? 0 : 1, value?.GetType()) ?? FindMethod(owner.GetType(), methodName, 1);
            if (method == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var arguments = method.GetParameters().Length == 0 ? null : new[] { value };
            var routine = Call(method, owner, arguments) as IEnumerator;
            return routine == null ? null : StartCoroutine(owner, routine, methodName);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var coroutine in coroutines.Where(c => c.owner == owner && which(c)).ToList())
            {
                coroutine.stopped = true;
                coroutine.finished = true;
                coroutines.Remove(coroutine);
            }
        }

        static void Step(Coroutine coroutine)
        {
            if (coroutine.finished) return;
            bool more;
            try { more = coroutine.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (coroutine.stopped) return;
            if (!more) { Finish(coroutine); return; }
            coroutine.frame = Time.frameCount;
            coroutine.waitFor = null;
            coroutine.resumeAt = 0f;
            object current = coroutine.routine.Current;
            coroutine.current = current;
            if (current is IEnumerator nested)
            {
                var child = StartCoroutine(coroutine.owner, nested, null);
                if (child != null && !child.finished) coroutine.waitFor = child;
            }
            else if (current is Coroutine other && !other.finished) coroutine.waitFor = other;
            else if (current is WaitForSeconds wait) coroutine.resumeAt = Time.time + wait.seconds;
        }

        static void Finish(Coroutine coroutine)
        {
            coroutine.finished = true;
            coroutines.Remove(coroutine);
            foreach (var waiting in coroutines.Where(c => c.waitFor == coroutine).ToList()) Step(waiting);
        }

        static bool IsRunnable(Coroutine coroutine)
        {
            return !coroutine.finished && !coroutine.owner.destroyed && coroutine.owner.gameObject.activeInHierarchy && coroutines.Contains(coroutine);
        }

        static bool IsDue(Coroutine coroutine)
        {
            object current = coroutine.current;
            if (coroutine.waitFor != null) return false;
            if (current is WaitForEndOfFrame || current is WaitForFixedUpdate) return false;
            if (current is WaitForSeconds) return Time.time >= coroutine.resumeAt && Time.frameCount > coroutine.frame;
            if (current is AsyncOperation operation) return operation.isDone;
            if (current is CustomYieldInstruction custom) return !custom.keepWaiting;
            return Time.frameCount > coroutine.frame;
        }

        static void RunCoroutines(Func<Coroutine, bool> due)
        {
            foreach (var coroutine in coroutines.ToList())
                if (IsRunnable(coroutine) && due(coroutine)) Step(coroutine);
        }

        // ---- Invoke ----

        internal static void Invoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            invokes.Add(new InvokeEntry { owner = owner, methodName = methodName, due = Time.time + time, repeatRate = repeatRate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            invokes.RemoveAll(i => i.owner == owner && (methodName == null || i.methodName == methodName));
        }

        static void RunInvokes()
        {
            foreach (var entry in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToList())
            {
                if (!invokes.Contains(entry)) continue;
                if (entry.owner.destroyed) { invokes.Remove(entry); continue; }
                if (!entry.owner.gameObject.activeInHierarchy) continue;
                if (entry.repeatRate > 0f) entry.due += entry.repeatRate; else invokes.Remove(entry);
                var method = FindMethod(entry.owner.GetType(), entry.methodName);
                if (method == null) Debug.LogError("Trying to Invoke method: " + entry.owner.GetType().Name + "." + entry.methodName + " couldn't be called.");
                else Call(method, entry.owner, null);
            }
        }

        // ---- the frame ----

        static void CallOnLive(string message, Func<MonoBehaviour, bool> also = null)
        {
            foreach (var behaviour in behaviours.ToList())
                if (!behaviour.destroyed && behaviour.live && behaviour.started && (also == null || also(behaviour)))
                    CallMessage(behaviour, message);
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var behaviour in behaviours.ToList())
                {
                    if (behaviour.destroyed || !behaviour.live || behaviour.started) continue;
                    behaviour.started = true;
                    any = true;
                    CallLifecycle(behaviour, "Start");
                }
            }
        }

        internal static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            RunStarts();
            // Unity can run FixedUpdate zero, one or several times in a frame, on its own fixed
            // timestep, while this stub runs it, and the WaitForFixedUpdate coroutines after it,
            // exactly once in every RunFrame, whatever deltaTime is.
            CallOnLive("FixedUpdate");
            RunCoroutines(c => c.current is WaitForFixedUpdate && c.waitFor == null);
            RunStarts();
            CallOnLive("Update");
            RunCoroutines(IsDue);
            RunInvokes();
            CallOnLive("LateUpdate");
            RunCoroutines(c => c.current is WaitForEndOfFrame && c.waitFor == null);
            var actions = endOfFrameActions;
            endOfFrameActions = null;
            actions?.Invoke();
            List<KeyValuePair<Object, float>> due;
            while ((due = pendingDestroy.Where(p => p.Value <= Time.time).ToList()).Count > 0)
                foreach (var entry in due)
                {
                    pendingDestroy.Remove(entry);
                    DestroyNow(entry.Key);
                }
        }

        internal static void CallOnAll(string message)
        {
            foreach (var behaviour in behaviours.ToList())
                if (!behaviour.destroyed && behaviour.awakened) CallMessage(behaviour, message);
        }

        internal static void CallOnAll(string message, object argument)
        {
            foreach (var behaviour in behaviours.ToList())
            {
                if (behaviour.destroyed || !behaviour.awakened) continue;
                var method = FindMethod(behaviour.GetType(), message, 1);
                if (method != null) Call(method, behaviour, new[] { argument });
            }
        }

        internal static void LoadScene(bool additive)
        {
            if (additive) return;
            foreach (var gameObject in gameObjects.Where(g => !g.destroyed && g.transform.parent == null && !g.dontDestroyOnLoad).ToList())
                DestroyNow(gameObject);
        }
    }
}
