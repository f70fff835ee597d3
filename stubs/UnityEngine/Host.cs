// Stand-in for the Unity engine (UnityEngine): the player loop that the host drives frame by frame
// (Host), and the engine services the scripts call — Time, Input, Resources, Application, Debug,
// PlayerPrefs, coroutines and the serialization attributes. Nothing is rendered or played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    /// <summary>The host's part (not Unity's API): a fresh start, and one call per frame.</summary>
    public static class Host
    {
        public static bool QuitRequested { get; internal set; }

        public static void Reset()
        {
            // The old scene unloads as Unity unloads one: OnDisable, then gone.
            foreach (var go in Engine.Objects.Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
                Engine.Deactivate(go);
            foreach (var go in Engine.Objects.ToList())
                Engine.MarkDestroyed(go);
            Engine.Objects.Clear();
            Engine.Behaviours.Clear();
            Engine.Coroutines.Clear();
            Engine.Invokes.Clear();
            Engine.Destroys.Clear();
            Engine.Context = new Engine.LoopContext();
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            PlayerPrefs.DeleteAll();
            LayerMask.ResetLayers();
            Application.absoluteURL = "";
            QuitRequested = false;
            SynchronizationContext.SetSynchronizationContext(Engine.Context);
        }

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(Engine.Context);
            Time.frameCount++;
            // Every frame lasts exactly fixedDeltaTime times timeScale (0.02 × 1 = 0.02 s by
            // default), unlike Unity, where deltaTime is the real time the last frame took.
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Engine.RunStarts();
            // FixedUpdate runs exactly once per frame here; Unity runs it as many times, possibly
            // zero, as fixed steps fit into the time that has passed.
            Engine.Phase("FixedUpdate");
            Engine.RunStarts();
            Engine.Phase("Update");
            Engine.StepCoroutines();
            Engine.RunInvokes();
            Engine.Context.Drain();
            Engine.Phase("LateUpdate");
            Engine.ProcessDestroys();
            Input.EndFrame();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n && !QuitRequested; i++)
                Frame();
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> Invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(Object obj, float time)> Destroys = new List<(Object, float)>();
        internal static LoopContext Context = new LoopContext();

        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs posted continuations inside the loop, on the loop's thread, as Unity's context does.</summary>
        internal sealed class LoopContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> _queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) { lock (_queue) _queue.Enqueue((d, state)); }
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;

            internal void Drain()
            {
                for (int i = 0; i < 100000; i++)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (_queue)
                    {
                        if (_queue.Count == 0)
                            return;
                        item = _queue.Dequeue();
                    }
                    try { item.d(item.state); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var m))
                return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return _methods[(type, name)] = m;
        }

        internal static void Send(MonoBehaviour mb, string message)
        {
            var m = FindMethod(mb.GetType(), message);
            if (m == null)
                return;
            // A message method that returns IEnumerator, such as a Start that Unity would run as a
            // coroutine, is only called here: the iterator it returns is dropped and never
            // stepped, so none of its body runs.
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // ---- lifecycle ----

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now)
                Activate(go);
            else if (was && !now)
                Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (!go.activeInHierarchy)
                    return;
                if (c is MonoBehaviour mb && !mb._destroyed)
                    Awaken(mb);
            }
            foreach (var child in go.transform._children.ToArray())
                if (child.gameObject.activeInHierarchy)
                    Activate(child.gameObject);
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (!mb._awoken)
            {
                mb._awoken = true;
                Send(mb, "Awake");
            }
            if (mb._enabled && !mb._onEnableCalled && !mb._destroyed && mb.gameObject.activeInHierarchy)
            {
                mb._onEnableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go._components.ToArray())
                if (c is MonoBehaviour mb && mb._onEnableCalled)
                    Disable(mb, true);
            foreach (var child in go.transform._children.ToArray())
                Deactivate(child.gameObject);
        }

        internal static void Disable(MonoBehaviour mb, bool objectInactive)
        {
            mb._onEnableCalled = false;
            if (objectInactive)
                StopCoroutines(mb);
            Send(mb, "OnDisable");
        }

        internal static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            found.AddRange(go._components.Where(c => !c._destroyed).OfType<T>());
            foreach (var child in go.transform._children)
                Collect(child.gameObject, includeInactive, found);
        }

        internal static RectTransform MakeRectTransform(GameObject go)
        {
            if (go.transform is RectTransform existing)
                return existing;
            var old = go.transform;
            var rt = new RectTransform { _parent = old._parent, _children = old._children, _localPosition = old._localPosition, _localRotation = old._localRotation, _localScale = old._localScale, _gameObject = go };
            if (old._parent != null)
                old._parent._children[old._parent._children.IndexOf(old)] = rt;
            foreach (var child in rt._children)
                child._parent = rt;
            go._components[0] = rt;
            old._destroyed = true;
            return rt;
        }

        // ---- the frame's phases ----

        internal static void RunStarts()
        {
            foreach (var mb in Behaviours.ToArray())
            {
                if (mb._onEnableCalled && !mb._started && !mb._destroyed)
                {
                    mb._started = true;
                    Send(mb, "Start");
                }
            }
        }

        internal static void Phase(string message)
        {
            foreach (var mb in Behaviours.ToArray())
                if (mb._onEnableCalled && mb._started && !mb._destroyed)
                    Send(mb, message);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { Owner = owner, Routine = routine, LastFrame = Time.frameCount };
            Coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more)
            {
                c.Done = true;
                return;
            }
            // Only WaitForSeconds delays the routine: any other yielded value, including a
            // Coroutine or an IEnumerator that Unity would wait for or run nested, resumes it on
            // the next frame.
            c.ResumeTime = c.Routine.Current is WaitForSeconds w ? Time.time + w.Seconds : 0f;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in Coroutines)
                if (c.Owner == (object)owner)
                    c.Done = true;
        }

        internal static void StepCoroutines()
        {
            foreach (var c in Coroutines.ToArray())
            {
                if (c.Done || c.LastFrame == Time.frameCount || Time.time < c.ResumeTime)
                    continue;
                if (c.Owner._destroyed)
                {
                    c.Done = true;
                    continue;
                }
                c.LastFrame = Time.frameCount;
                Step(c);
            }
            Coroutines.RemoveAll(c => c.Done);
        }

        internal static void RunInvokes()
        {
            foreach (var call in Invokes.Where(i => i.time <= Time.time).ToList())
            {
                Invokes.Remove(call);
                if (!call.target._destroyed)
                    Send(call.target, call.method);
            }
        }

        internal static void ProcessDestroys()
        {
            var due = Destroys.Where(d => d.time <= Time.time).ToList();
            Destroys.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due)
                DestroyNow(d.obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
                return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                    Deactivate(go);
                go.transform._parent?._children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (obj is Transform t)
            {
                // Unity refuses to destroy a Transform and logs an error; here the whole
                // GameObject goes.
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb._onEnableCalled)
                    Disable(mb, true);
                c.gameObject._components.Remove(c);
                Behaviours.Remove(c as MonoBehaviour);
                c._destroyed = true;
            }
            else
            {
                obj._destroyed = true;
            }
        }

        internal static void MarkDestroyed(GameObject go)
        {
            foreach (var child in go.transform._children.ToArray())
                MarkDestroyed(child.gameObject);
            foreach (var c in go._components)
            {
                c._destroyed = true;
                if (c is MonoBehaviour mb)
                    Behaviours.Remove(mb);
            }
            go._destroyed = true;
            Objects.Remove(go);
        }

        // ---- Instantiate: a deep copy of the hierarchy ----

        static readonly Assembly StubsAssembly = typeof(Object).Assembly;
        static readonly object Skip = new object();

        internal static T Clone<T>(T original, Transform parent, bool setPose, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject
                ?? throw new ArgumentException("Instantiate takes a GameObject or a Component");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CopyHierarchy(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            var t = copy.transform;
            if (parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            else
            {
                t._localPosition = source.transform.position;
                t._localRotation = source.transform.rotation;
                t._localScale = source.transform.lossyScale;
            }
            if (setPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            if (copy.activeInHierarchy)
                Activate(copy);
            return (T)map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { _activeSelf = source._activeSelf, layer = source.layer };
            map[source] = go;
            var from = source.transform;
            var t = from is RectTransform rt ? MakeRectTransform(go) : go.transform;
            if (t is RectTransform copyRt)
                copyRt.sizeDelta = ((RectTransform)from).sizeDelta;
            t._localPosition = from._localPosition;
            t._localRotation = from._localRotation;
            t._localScale = from._localScale;
            map[from] = t;
            foreach (var c in source._components.Skip(1).Where(c => !c._destroyed))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(cc);
                map[c] = cc;
            }
            foreach (var child in from._children)
            {
                var childCopy = CopyHierarchy(child.gameObject, map).transform;
                childCopy._parent = t;
                t._children.Add(childCopy);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
        {
            for (var type = from.GetType(); type != null && type != typeof(Component) && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                bool stub = type.Assembly == StubsAssembly;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || (type == typeof(MonoBehaviour)))
                        continue;
                    if (!stub && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    var value = CopyValue(f.GetValue(from), map, stub, depth);
                    if (value != Skip)
                        f.SetValue(to, value);
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool stub, int depth)
        {
            // Delegate fields are copied by reference, so a clone's public delegate still calls
            // the original's targets; Unity does not serialize delegates, so its clone keeps the
            // field's initial value.
            if (v == null || v is string || v is Delegate || v.GetType().IsValueType)
                return v;
            if (v is Object o)
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (depth > 8)
                return Skip;
            var type = v.GetType();
            if (v is Array a)
            {
                var arr = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    arr.SetValue(Unskip(CopyValue(a.GetValue(i), map, stub, depth + 1)), i);
                return arr;
            }
            if (v is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                    copy.Add(Unskip(CopyValue(item, map, stub, depth + 1)));
                return copy;
            }
            if (v is IDictionary dict)
            {
                if (!stub)
                    return Skip;
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict)
                    copy[e.Key] = Unskip(CopyValue(e.Value, map, stub, depth + 1));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == StubsAssembly)
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return stub ? v : Skip;
        }

        static object Unskip(object v) => v == Skip ? null : v;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            deltaTime = time = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal float ResumeTime;
        internal int LastFrame;
        internal bool Done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    /// <summary>Input state that the host sets between frames; presses and releases last one frame.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();

        public static int touchCount { get; set; }

        /// <summary>
        /// There is no smoothing: GetAxis returns the set value at once, the same as GetAxisRaw,
        /// while Unity eases keyboard axes over several frames.
        /// </summary>
        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static void SetAxis(string axisName, float value) => _axes[axisName] = value;

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && _held.Add(key))
                _down.Add(key);
            else if (!pressed && _held.Remove(key))
                _up.Add(key);
        }

        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
        }

        internal static void Reset()
        {
            _axes.Clear();
            _held.Clear();
            EndFrame();
            touchCount = 0;
        }
    }

    /// <summary>Assets the host registered by path; a registered GameObject is kept out of the scene.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        static GameObject _assetRoot;

        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                if (!_assetRoot)
                {
                    _assetRoot = new GameObject("[Assets]");
                    _assetRoot.SetActive(false);
                }
                go.transform.SetParent(_assetRoot.transform, false);
            }
            _assets[path] = asset;
        }

        public static Object Load(string path) => _assets.TryGetValue(path, out var a) && a ? a : null;

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        /// <summary>
        /// Registered assets are left out, so prefabs never appear here, while Unity's
        /// FindObjectsOfTypeAll also returns loaded assets; inactive scene objects are included, as
        /// in Unity.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Engine.Objects.Where(g => g.transform.root.gameObject != _assetRoot).SelectMany(g => g._components).OfType<T>().ToArray();

        internal static void Reset()
        {
            _assets.Clear();
            _assetRoot = null;
        }
    }

    public static class Application
    {
        public static string absoluteURL { get; set; } = "";
        /// <summary>
        /// This only raises a flag: Host.Frames stops before its next frame, but a direct
        /// Host.Frame call still runs, unlike Unity, where the player shuts down.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard error, not to Unity's console or log file.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        /// <summary>
        /// The context is dropped; Unity's console uses it to point at that object.
        /// </summary>
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => _values[key] = value;
        public static bool HasKey(string key) => _values.ContainsKey(key);
        public static void DeleteAll() => _values.Clear();
        /// <summary>
        /// This writes nothing: the values live only in memory until Host.Reset or the process
        /// ends, whereas Unity's Save writes them to disk.
        /// </summary>
        public static void Save() { }
    }

    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }
}
