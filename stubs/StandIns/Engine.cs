// Stand-in for the Unity engine's player loop and scene runtime (no Unity API of its own): the host drives it.
// It creates, wakes, updates, clones and destroys objects as Unity does, runs coroutines, delivers messages,
// pointer events, the back key and pause/quit, and keeps game time (advanced only by Frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace StandIns
{
    /// <summary>
    /// Drives a Unity-like scene from the host. Frame runs the queued Later actions, then Start,
    /// Update, coroutines, the Updating event and LateUpdate, and then the due destroys. Awake,
    /// OnEnable and OnDisable come from the Added, ActiveChanged, EnabledChanged and ParentChanged
    /// hooks, and from Clone and EndLoad. Messages are found by name through cached reflection, and
    /// exceptions thrown inside them are logged. Unlike in Unity, nothing runs unless the host
    /// calls Frame or Run.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Every frame that Run makes lasts exactly this long, so Run(1f) makes 30 frames of a
        /// thirtieth of a second each. Unity's frame time varies from frame to frame.
        /// </summary>
        public const float Step = 1f / 30f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static List<Action> later = new List<Action>();
        static int loading;
        internal static int frame;
        internal static double time;

        public static event Action Updating;
        public static event Action Resetting;

        public static bool QuitRequested { get; internal set; }

        public static IEnumerable<GameObject> SceneObjects => objects.Where(InScene).ToList();

        public static void Later(Action action) => later.Add(action);

        // ---- loading: objects made between BeginLoad and EndLoad wake together at EndLoad, as a loaded scene does,
        // then get OnApplicationPause(false), as Unity sends it at launch just after Awake

        public static void BeginLoad() => loading++;

        public static void EndLoad()
        {
            if (--loading > 0)
                return;
            foreach (GameObject go in SceneObjects)
                if (go.transform.parent == null && go.activeInHierarchy)
                    WakeAll(go);
            Pause(false);
        }

        // A prefab or other asset: never in the scene, never woken; Instantiate makes live copies of it.
        public static GameObject NewAsset(string name)
        {
            var go = new GameObject(name);
            go.asset = true;
            return go;
        }

        public static void AddResource(string path, Object asset) => resources[path] = asset;

        // ---- the frame

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Step); i > 0 && !QuitRequested; i--)
                Frame(Step);
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            frame++;
            List<Action> due = later;
            later = new List<Action>();
            foreach (Action action in due)
                Guard(action);
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && !mb.started)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && Find(mb.GetType(), "Update", 0) != null && Live(mb))
                    Call(mb, "Update");
            StepCoroutines();
            Guard(() => Updating?.Invoke());
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && Find(mb.GetType(), "LateUpdate", 0) != null && Live(mb))
                    Call(mb, "LateUpdate");
            foreach (var d in doomed.Where(d => d.at <= time + 1e-6).ToList())
            {
                doomed.Remove(d);
                DestroyNow(d.obj);
            }
            Input.keyUp = null;
        }

        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

        /// <summary>
        /// Only sends OnApplicationQuit and saves PlayerPrefs. Unity then destroys the scene,
        /// sending OnDisable and OnDestroy, which does not happen here. This method does not set
        /// QuitRequested either.
        /// </summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Only one released key is held, and only until the end of the next Frame, so a second
        /// call before that frame replaces the first. Unity can report several keys released in the
        /// same frame.
        /// </summary>
        public static void PressKey(KeyCode key) => Input.keyUp = key;

        // ---- pointer events, sent as Unity's EventSystem does: to the first object up the hierarchy with a handler

        public static void PointerDown(GameObject go) => Execute<IPointerDownHandler>(go, (h, e) => h.OnPointerDown(e));
        public static void PointerUp(GameObject go) => Execute<IPointerUpHandler>(go, (h, e) => h.OnPointerUp(e));
        public static void PointerClick(GameObject go) => Execute<IPointerClickHandler>(go, (h, e) => h.OnPointerClick(e));

        static void Execute<T>(GameObject go, Action<T, PointerEventData> send)
        {
            // The target is the object passed in, not one found by a raycast as in Unity's
            // EventSystem. The position comes from Camera.main and is only reported; it is zero
            // when there is no main camera.
            Vector3 screen = Camera.main != null ? Camera.main.WorldToScreenPoint(go.transform.position) : Vector3.zero;
            var data = new PointerEventData { position = new Vector2(screen.x, screen.y) };
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.components.OfType<T>().Where(h => !(h is Behaviour b) || b.enabled).ToList();
                if (handlers.Count == 0)
                    continue;
                foreach (T h in handlers)
                    Guard(() => send(h, data));
                return;
            }
        }

        // ---- a fresh world (tests)

        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            doomed.Clear();
            resources.Clear();
            later.Clear();
            loading = 0;
            frame = 0;
            time = 0;
            Time.deltaTime = 0f;
            Input.keyUp = null;
            QuitRequested = false;
            PlayerPrefs.Reload();
            DeviceScreen.Close();
            Resetting?.Invoke();
        }

        // ---- internals used by the UnityEngine stand-in

        internal static bool InScene(GameObject go)
        {
            if (go.destroyed)
                return false;
            Transform t = go.transform;
            while (t.parent != null)
                t = t.parent;
            return !t.gameObject.asset;
        }

        static bool Live(MonoBehaviour mb) =>
            !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy && InScene(mb.gameObject);

        internal static void Register(GameObject go) => objects.Add(go);

        internal static Component Attach(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            FillSerialized(c, 0);
            c.owner = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb)
                behaviours.Add(mb);
            return c;
        }

        internal static Transform ReplaceTransform(GameObject go)
        {
            Transform old = go.transform;
            var rect = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
            rect.owner = go;
            rect.m_LocalPosition = old.m_LocalPosition;
            rect.m_LocalRotation = old.m_LocalRotation;
            rect.m_LocalScale = old.m_LocalScale;
            rect.parentTransform = old.parentTransform;
            rect.children = old.children;
            foreach (Transform child in rect.children)
                child.parentTransform = rect;
            if (old.parentTransform != null)
                old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rect;
            go.components[go.components.IndexOf(old)] = rect;
            old.destroyed = true;
            return rect;
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb && loading == 0 && InScene(c.gameObject) && c.gameObject.activeInHierarchy)
                Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enableSent && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enableSent = true;
                Call(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableSent)
                return;
            mb.enableSent = false;
            Call(mb, "OnDisable");
        }

        static List<MonoBehaviour> Subtree(GameObject go)
        {
            var list = go.components.OfType<MonoBehaviour>().ToList();
            foreach (Transform child in go.transform.children.ToArray())
                list.AddRange(Subtree(child.gameObject));
            return list;
        }

        static void WakeAll(GameObject root)
        {
            foreach (MonoBehaviour mb in Subtree(root))
                if (mb.gameObject.activeInHierarchy)
                    Wake(mb);
        }

        internal static void ActiveChanged(GameObject go)
        {
            if (loading > 0 || !InScene(go))
                return;
            if (go.activeInHierarchy)
            {
                WakeAll(go);
                return;
            }
            foreach (MonoBehaviour mb in Subtree(go))
            {
                Disable(mb);
                coroutines.RemoveAll(c => c.owner == mb);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || loading > 0 || !InScene(b.gameObject) || !b.gameObject.activeInHierarchy)
                return;
            if (mb.enabled)
                Wake(mb);
            else
                Disable(mb);
        }

        internal static void ParentChanged(Transform t, bool wasActive)
        {
            if (wasActive != t.gameObject.activeInHierarchy)
                ActiveChanged(t.gameObject);
            foreach (MonoBehaviour mb in Subtree(t.gameObject))
                if (mb.awoken)
                    Call(mb, "OnTransformParentChanged");
        }

        // ---- messages

        static MethodInfo Find(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
                if (found != null)
                    break;
            }
            methods[(type, name, argc)] = found;
            return found;
        }

        static bool Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Find(mb.GetType(), name, args.Length);
            if (m == null)
                return false;
            try
            {
                m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        static void Broadcast(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy && InScene(mb.gameObject))
                    Call(mb, name, args);
        }

        internal static void SendMessage(GameObject go, string name, object value, bool hasValue)
        {
            if (!go.activeInHierarchy)
                return;
            bool received = false;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                received |= hasValue && Call(mb, name, value) || Call(mb, name);
            if (!received)
                Debug.LogError($"SendMessage {name} has no receiver! ({go.name})");
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c == null)
                return;
            c.done = true;
            coroutines.Remove(c);
        }

        static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                    continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                    c.done = true;
                else if (Ready(c))
                    Resume(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waiting)
            {
                case WaitForSeconds w:
                    return time >= c.resumeAt - 1e-6;
                case CustomYieldInstruction y:
                    return !y.keepWaiting;
                case Coroutine other:
                    return other.done;
                default:
                    // Any other yielded value, null included, resumes on the next frame. In Unity,
                    // a WaitForEndOfFrame resumes within the same frame and an AsyncOperation
                    // waits until it is done.
                    return frame >= c.resumeFrame;
            }
        }

        static void Resume(Coroutine c)
        {
            while (true)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waiting = y;
                if (y is WaitForSeconds w)
                    c.resumeAt = time + w.seconds;
                c.resumeFrame = frame + 1;
                return;
            }
        }

        // ---- destroying

        internal static void Destroy(Object obj, float delay)
        {
            if (obj)
                doomed.Add((obj, time + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            // A Transform falls through to the final branch and is only marked destroyed. Unity
            // refuses to destroy a Transform and logs an error.
            if (obj is GameObject go)
            {
                List<MonoBehaviour> all = Subtree(go);
                foreach (MonoBehaviour mb in all)
                    Disable(mb);
                foreach (MonoBehaviour mb in all)
                    if (mb.awoken)
                        Call(mb, "OnDestroy");
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                Kill(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb.awoken)
                        Call(mb, "OnDestroy");
                    behaviours.Remove(mb);
                    coroutines.RemoveAll(k => k.owner == mb);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else
                obj.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                Kill(child.gameObject);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb)
                {
                    behaviours.Remove(mb);
                    coroutines.RemoveAll(k => k.owner == mb);
                }
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---- Instantiate: copies the hierarchy, its components and their serialized fields; references into the
        // original hierarchy point into the copy. The copy wakes at once, unless a scene is loading.

        internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneObject(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from)
                    CopyFields(from, pair.Value, map, 0);
            if (parent != null)
            {
                copy.transform.parentTransform = parent;
                parent.children.Add(copy.transform);
            }
            if (place)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            if (loading == 0 && InScene(copy) && copy.activeInHierarchy)
                WakeAll(copy);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.tag = source.tag;
            if (!source.activeSelf)
                copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
                if (!(c is Transform))
                    map[c] = Attach(copy, c.GetType());
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneObject(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                if (CopyValue(f.GetValue(from), map, depth, out object value))
                    f.SetValue(to, value);
        }

        // Unity's serializer never leaves a serialized string, array, list or [Serializable] object null.
        static void FillSerialized(object o, int depth)
        {
            foreach (FieldInfo f in SerializedFields(o.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(o) != null || t.IsValueType)
                    continue;
                if (t == typeof(string))
                    f.SetValue(o, "");
                else if (t.IsArray && t.GetArrayRank() == 1)
                    f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(o, Activator.CreateInstance(t));
                else if (!typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && depth < 7
                    && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    object value = Activator.CreateInstance(t, true);
                    FillSerialized(value, depth + 1);
                    f.SetValue(o, value);
                }
            }
        }

        static bool CopyValue(object value, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = value;
            switch (value)
            {
                case null:
                case string _:
                    return true;
                case Object o:
                    copy = map.TryGetValue(o, out object mapped) ? mapped : o;
                    return true;
                // Delegate fields are copied, and retargeted to the clone when they are bound to a
                // cloned object. Unity's serializer does not keep plain delegate fields, so
                // Unity's Instantiate does not copy them.
                case Delegate d:
                    if (d.Target is Object target && map.TryGetValue(target, out object newTarget))
                        copy = Delegate.CreateDelegate(d.GetType(), newTarget, d.Method);
                    return true;
                case Array a when a.Rank > 1:
                    return false;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        if (CopyValue(a.GetValue(i), map, depth, out object item))
                            array.SetValue(item, i);
                    copy = array;
                    return true;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object element in list)
                        if (CopyValue(element, map, depth, out object item))
                            newList.Add(item);
                    copy = newList;
                    return true;
            }
            Type type = value.GetType();
            if (type.IsValueType)
                return true;
            if (!type.IsDefined(typeof(SerializableAttribute), false) || depth > 7)
                return false;
            copy = RuntimeHelpers.GetUninitializedObject(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
                copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map, depth + 1);
            return true;
        }
    }
}
