// Stand-in for the Unity engine: the frame loop on simulated time, messages, coroutines, Instantiate, scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Holds only an internal done flag. Unlike Unity's AsyncOperation there is no isDone, progress
    /// or completed event, so game code can only wait on it by yielding it.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
    }

    /// <summary>
    /// Time moves only when Headless.Step runs, by a fixed 1/30 s a frame scaled by timeScale,
    /// never by the wall clock; realtimeSinceStartup also advances only by frames.
    /// </summary>
    public class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class Application
    {
        /// <summary>
        /// Platform, version and product name are fixed values here, where Unity reports the
        /// running platform and the build settings.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string persistentDataPath => Engine.DataDir();
        public static string version => "1.0.0";
        public static string productName => "Lorvelin";
        /// <summary>
        /// Only stored: frames here are always 1/30 s apart whatever its value, unlike Unity, which
        /// paces frames by it.
        /// </summary>
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// Only sets a flag that stops Headless.Run. Unlike Unity, the program keeps running and no
        /// OnApplicationQuit is sent.
        /// </summary>
        public static void Quit() => Headless.QuitRequested = true;
        /// <summary>
        /// Logs the address instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(string name) => Engine.QueueLoad(name);
        [Obsolete("Use SceneManager.LoadSceneAsync")]
        public static AsyncOperation LoadLevelAsync(string levelName) => Engine.QueueLoad(levelName);
        [Obsolete("This property is deprecated, please use LoadLevelAsync to detect if a specific scene is currently loading.")]
        public static bool isLoadingLevel => Engine.loads.Count > 0;
        [Obsolete("Use SceneManager to determine what scenes have been loaded")]
        public static string loadedLevelName => Engine.level;
    }

    // Drives the engine for the start program and the tests: scenes, frames, and the screen as text.
    public static class Headless
    {
        public const float FrameTime = 1f / 30;
        public static bool QuitRequested { get; internal set; }
        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
        // What a prefab file holds beyond its class (tags, children, values), applied when Resources.Load makes it.
        public static void RegisterPrefab(string path, Action<GameObject> setup) => Engine.prefabs[path] = setup;
        public static void LoadScene(string name) => Engine.LoadNow(name);

        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            Time.realtimeSinceStartup += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            float now = Time.time + Time.deltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            // Unlike Unity, the catch-up has no maximumDeltaTime cap, so a large timeScale runs as
            // many FixedUpdates as the simulated time needs.
            while (Engine.fixedTime + Time.fixedDeltaTime <= now)
            {
                Engine.fixedTime += Time.fixedDeltaTime; Time.time = Engine.fixedTime;
                Engine.Each("FixedUpdate");
            }
            Time.time = now; Time.deltaTime = FrameTime * Time.timeScale;
            foreach (var mb in Engine.Running())
                if (!mb.started && !mb.destroyed && mb.go.Live && mb.on) { mb.started = true; if (Engine.Send(mb, "Start") is IEnumerator e) mb.StartCoroutine(e); }
            Engine.Each("Update");
            foreach (var t in Engine.invokes.Where(t => t.at <= Time.time).ToList())
            {
                if (t.rate < 0) Engine.invokes.Remove(t); else t.at += Math.Max(t.rate, 0.0001f);
                if (!Object.Dead(t.owner) && t.owner.go.Live) Engine.Send(t.owner, t.method);
            }
            Engine.RunCoroutines(false);
            Engine.Each("LateUpdate");
            Engine.RunCoroutines(true);
            foreach (var d in Engine.destroyQueue.Where(d => d.at <= Time.time).ToList()) { Engine.destroyQueue.Remove(d); Engine.DestroyNow(d.obj); }
            while (Engine.loads.Count > 0) { var (name, op) = Engine.loads[0]; Engine.loads.RemoveAt(0); Engine.LoadNow(name); op.done = true; }
        }

        public static void Run(float seconds) { for (int i = 0, n = (int)Math.Round(seconds / FrameTime); i < n && !QuitRequested; i++) Step(); }

        public static void RunInitializeOnLoadMethods(Assembly asm)
        {
            var ms = asm.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>())).Where(x => x.a != null)
                .OrderBy(x => x.a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad ? 0 : 1);
            foreach (var (m, _) in ms) Engine.Call(() => m.Invoke(null, null));
        }

        // Destroys every object (DontDestroyOnLoad ones too) and clears the engine's state; registered scenes stay.
        public static void Reset()
        {
            foreach (var g in Engine.objects.Where(g => g.transform.p == null).ToList()) Engine.DestroyNow(g);
            foreach (var g in Engine.objects) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
            Engine.objects.Clear(); Engine.behaviours.Clear(); Engine.coroutines.Clear(); Engine.invokes.Clear();
            Engine.destroyQueue.Clear(); Engine.loads.Clear(); Engine.pending = null; Engine.depthOf.Clear(); Resources.cache.Clear(); PlayerPrefs.prefs = null;
            Time.time = Time.unscaledTime = Time.realtimeSinceStartup = Engine.fixedTime = 0;
            Time.frameCount = 0; Time.timeScale = 1; Engine.level = ""; QuitRequested = false;
            EventSystems.EventSystem.current = null;
        }

        // Sends OnApplicationQuit, then destroys every object (OnDisable, OnDestroy), as Unity does when the program ends.
        public static void Quit()
        {
            foreach (var mb in Engine.Running().Where(m => m.go.Live)) Engine.Send(mb, "OnApplicationQuit");
            foreach (var g in Engine.objects.Where(g => g.transform.p == null).ToList()) Engine.DestroyNow(g);
            QuitRequested = true;
        }

        // Sends OnApplicationPause(true) when the app goes to the background, (false) when it comes back.
        public static void Pause(bool pause) { foreach (var mb in Engine.Running().Where(m => m.go.Live)) Engine.Send(mb, "OnApplicationPause", pause); }

        // "Root/Child/..." from a scene root; activeOnly as GameObject.Find. A name may end in #N: the Nth object of that
        // name there (1-based; with activeOnly, counted among the active ones, as `show` lists them).
        public static GameObject FindByPath(string path, bool activeOnly = false)
        {
            if (string.IsNullOrEmpty(path)) return null;
            IEnumerable<GameObject> Pick(IEnumerable<GameObject> found, string part)
            {
                int hash = part.LastIndexOf('#');
                if (hash <= 0 || !int.TryParse(part.Substring(hash + 1), out int nth)) return found.Where(g => g.name == part);
                return found.Where(g => g.name == part.Substring(0, hash) && (!activeOnly || g.activeInHierarchy)).Skip(nth - 1).Take(1);
            }
            var parts = path.TrimStart('/').Split('/');
            var gs = Pick(path.Contains('/') ? Engine.Scene() : Engine.Scene().SelectMany(Engine.Tree), parts[0]);
            foreach (var part in parts.Skip(1)) gs = Pick(gs.SelectMany(g => g.transform.kids).Select(k => k.gameObject), part);
            return gs.FirstOrDefault(g => !activeOnly || g.activeInHierarchy);
        }

        // Pointer down, up and click on the active object at path, each to the first handler up the hierarchy;
        // then OnMouseDown/OnMouseUp on the object itself, as a touch on its collider. With no such object, the
        // path is a label for the immediate-mode GUI (GUI.Button/Toggle) in an OnGUI pass.
        public static bool Click(string path)
        {
            var go = FindByPath(path, true);
            if (go == null && GUI.Press(path)) return true;
            if (go == null) { Debug.LogWarning("click: no active object at " + path); return false; }
            var e = new EventSystems.PointerEventData(EventSystems.EventSystem.current) { pointerPress = go };
            Engine.Bubble<EventSystems.IPointerDownHandler>(go, h => h.OnPointerDown(e));
            Engine.Bubble<EventSystems.IPointerUpHandler>(go, h => h.OnPointerUp(e));
            Engine.Bubble<EventSystems.IPointerClickHandler>(go, h => h.OnPointerClick(e));
            foreach (var mb in go.comps.OfType<MonoBehaviour>().Where(m => m.isActiveAndEnabled).ToList()) { Engine.Send(mb, "OnMouseDown"); Engine.Send(mb, "OnMouseUp"); }
            return true;
        }

        public static bool Type(string path, string text)
        {
            var f = FindByPath(path, true)?.comps.OfType<UI.InputField>().FirstOrDefault();
            if (f == null || !f.isActiveAndEnabled) { Debug.LogWarning("type: no active InputField at " + path); return false; }
            Engine.Call(() => { f.text = text; f.onEndEdit.Invoke(text); });
            return true;
        }

        // The active objects under path (all scene roots when null), one a line, indented, with what they show.
        public static string Show(string path = null)
        {
            var sb = new System.Text.StringBuilder();
            void Line(GameObject g, int depth)
            {
                if (!g.activeInHierarchy) return;
                sb.Append(new string(' ', depth * 2)).Append(g.name);
                foreach (var c in g.comps)
                    switch (c)
                    {
                        case UI.Text t when t.enabled: sb.Append(" [Text \"").Append(t.text?.Replace("\n", "\\n")).Append("\"]"); break;
                        case UI.Image i when i.enabled: sb.Append(" [Image ").Append(i.sprite == null ? "-" : i.sprite.name).Append(']'); break;
                        case UI.Button b: sb.Append(b.interactable ? " [Button]" : " [Button disabled]"); break;
                        case UI.Toggle o: sb.Append(o.isOn ? " [Toggle on]" : " [Toggle off]"); break;
                        case UI.InputField f: sb.Append(" [InputField \"").Append(f.text).Append("\"]"); break;
                        case UI.Slider s: sb.Append(" [Slider ").Append(s.value).Append(']'); break;
                        case Animator a when a.bools.Count > 0: sb.Append(" [Animator ").Append(string.Join(" ", a.bools.Select(kv => kv.Key + "=" + kv.Value))).Append(']'); break;
                    }
                sb.Append('\n');
                foreach (var k in g.transform.kids) Line(k.gameObject, depth + 1);
            }
            if (path == null) foreach (var r in Engine.Scene()) Line(r, 0);
            else { var g = FindByPath(path, true) ?? FindByPath(path); if (g == null) return "no object at " + path + "\n"; Line(g, 0); }
            return sb.ToString();
        }
    }

    internal static class Engine
    {
        internal class Timer { public MonoBehaviour owner; public string method; public float at, rate; }
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> invokes = new List<Timer>();
        internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<(string, AsyncOperation)> loads = new List<(string, AsyncOperation)>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
        internal static List<Component> pending;
        internal static bool building;
        internal static float fixedTime;
        internal static string level = "";
        static readonly Dictionary<(Type, string), MethodInfo> msgs = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Assembly engineAsm = typeof(Object).Assembly;

        internal static string DataDir()
        {
            var d = System.IO.Path.GetFullPath(Environment.GetEnvironmentVariable("LORVELIN_DATA") ?? "playerdata");
            System.IO.Directory.CreateDirectory(d);
            return d;
        }

        internal static IEnumerable<GameObject> Scene() => objects.Where(g => !g.destroyed && g.transform.p == null && !g.asset).ToList();
        internal static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.kids.ToList().SelectMany(k => Tree(k.gameObject)));
        internal static IEnumerable<Object> Live(Type type)
        {
            foreach (var g in objects.ToList())
            {
                if (g.destroyed || !g.Live) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.comps) if (type.IsInstanceOfType(c)) yield return c;
            }
        }
        internal static List<MonoBehaviour> Running() => behaviours.Where(b => !b.destroyed && b.awoken).ToList();
        internal static void Each(string message) { foreach (var mb in Running()) if (mb.on && mb.started && !mb.destroyed && mb.go.Live) Send(mb, message); }

        internal static MethodInfo Msg(Type t, string name)
        {
            if (msgs.TryGetValue((t, name), out var m)) return m;
            for (var k = t; k != null && k != typeof(MonoBehaviour) && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
            return msgs[(t, name)] = m;
        }

        // Runs a message; an exception in it is logged and the caller goes on, as in Unity.
        internal static object Send(MonoBehaviour mb, string name, object arg = null)
        {
            var m = Msg(mb.GetType(), name);
            if (m == null) return null;
            object r = null;
            Call(() => r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }));
            return r;
        }

        internal static void Call(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Bubble<T>(GameObject go, Action<T> send)
        {
            for (var t = go.transform; t != null; t = t.p)
            {
                var hs = t.gameObject.comps.Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();
                if (hs.Count == 0) continue;
                foreach (var h in hs) Call(() => send(h));
                return;
            }
        }

        // A new component: filled and woken at once, or at the end of the scene build / clone that made it.
        internal static void Added(Component c)
        {
            if (pending != null) { pending.Add(c); if (depth > 0) depthOf[c] = depth; return; }
            Fill(c);
            if (c.go.Live) Wake(c);
        }

        // Builds, then fills references (the objects this makes are filled in turn), then wakes all in order.
        internal static void Batch(Action build, bool fill)
        {
            var outer = pending; var mine = pending = new List<Component>();
            try { Call(build); if (fill) for (int i = 0; i < mine.Count; i++) Fill(mine[i]); }
            finally { pending = outer; }
            foreach (var c in mine) if (!c.destroyed && c.go.Live) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.on && !mb.destroyed && mb.go.Live) Send(mb, "OnEnable");
        }

        // An object became active (Awake/OnEnable below it) or inactive (OnDisable, coroutines stop).
        internal static void Activation(GameObject go, bool active, bool top = true)
        {
            if (!top && !go.self) return;
            foreach (var c in go.comps.ToList())
            {
                if (c.destroyed || !(c is MonoBehaviour mb)) continue;
                if (active) { if (!mb.awoken) Wake(mb); else if (mb.on) Send(mb, "OnEnable"); }
                else
                {
                    foreach (var k in coroutines) if (k.owner == (object)mb) k.done = true;
                    if (mb.awoken && mb.on) Send(mb, "OnDisable");
                }
            }
            foreach (var k in go.transform.kids.ToList()) Activation(k.gameObject, active, false);
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.Dead(o)) return;
            if (o is GameObject g)
            {
                if (g.Live) Activation(g, false);
                foreach (var x in Tree(g).ToList())
                {
                    foreach (var c in x.comps.ToList()) { if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy"); Forget(c); }
                    x.destroyed = true; objects.Remove(x);
                }
                g.transform.p?.kids.Remove(g.transform);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb.awoken) { if (mb.on && c.go.Live) Send(mb, "OnDisable"); Send(mb, "OnDestroy"); }
                Forget(c); c.go.comps.Remove(c);
            }
            else if (!(o is Component)) o.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) { behaviours.Remove(mb); invokes.RemoveAll(t => t.owner == mb); foreach (var k in coroutines) if (k.owner == (object)mb) k.done = true; }
        }

        internal static AsyncOperation QueueLoad(string name) { var op = new AsyncOperation(); loads.Add((name, op)); return op; }

        internal static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            foreach (var g in Scene().Where(g => !g.keep)) DestroyNow(g);
            level = name;
            building = true;
            Batch(() => { try { build(); } finally { building = false; } }, true);
        }

        // ---- coroutines ----
        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done || Object.Dead(c.owner) || !c.owner.go.Live) { c.done = true; continue; }
                bool ready = c.wait switch
                {
                    WaitForEndOfFrame _ => endOfFrame,
                    WaitForSeconds _ => !endOfFrame && Time.time >= c.until && Time.frameCount > c.frame,
                    Coroutine k => !endOfFrame && k.done,
                    AsyncOperation a => !endOfFrame && a.done,
                    _ => !endOfFrame && Time.frameCount > c.frame,
                };
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Advance(Coroutine c)
        {
            while (c.stack.Count > 0 && !c.done)
            {
                var top = c.stack.Peek();
                bool more = false;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is Coroutine k && k.done) continue;
                c.wait = y; c.frame = Time.frameCount;
                if (y is WaitForSeconds w) c.until = Time.time + w.s;
                return;
            }
            c.done = true;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object o)
        {
            if (o is GameObject g) return CloneTree(g, out _);
            if (o is Component c) { CloneTree(c.go, out var map); return (Object)map[c]; }
            return o?.Copy();
        }

        static GameObject CloneTree(GameObject src, out Dictionary<object, object> map)
        {
            var m = map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = null;
            Batch(() =>
            {
                GameObject Make(GameObject s, Transform parent)
                {
                    var d = new GameObject(s.name) { tag = s.tag, layer = s.layer };
                    d.self = s.self; d.made = s.made;
                    var st = (RectTransform)s.transform; var dt = (RectTransform)d.transform;
                    dt.localPosition = st.localPosition; dt.localScale = st.localScale; dt.localRotation = st.localRotation;
                    dt.anchoredPosition = st.anchoredPosition; dt.sizeDelta = st.sizeDelta;
                    if (parent != null) { dt.p = parent; parent.kids.Add(dt); }
                    m[s] = d; m[st] = dt;
                    foreach (var c in s.comps.Skip(1)) m[c] = d.AddComponent(c.GetType());
                    foreach (var k in s.transform.kids) Make(k.gameObject, dt);
                    return d;
                }
                root = Make(src, null);
                root.name = src.name + "(Clone)";
                foreach (var kv in m.ToList()) if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, m);
            }, false);
            return root;
        }

        static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.Name.Contains('<')
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
        }

        // Engine components copy all their data (not runtime listeners); game components their serialized fields.
        static void CopyFields(Component s, Component d, Dictionary<object, object> map)
        {
            if (s is Behaviour sb) ((Behaviour)d).on = sb.on;
            foreach (var f in Fields(s.GetType()))
            {
                bool engine = f.DeclaringType.Assembly == engineAsm;
                if (engine ? f.IsInitOnly || typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) : !Serialized(f) || !Storable(f.FieldType)) continue;
                f.SetValue(d, Map(f.GetValue(s), map));
            }
        }

        // What Unity's serializer keeps: values, assets and objects, arrays and lists of them, [Serializable] classes of the game.
        static bool Storable(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray && Storable(t.GetElementType())
            || (t.IsGenericType ? t.GetGenericTypeDefinition() == typeof(List<>) && Storable(t.GetGenericArguments()[0]) : t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));

        // Serialized values copy as Unity's serializer does: arrays, lists and [Serializable] classes by value (bounded depth).
        static object Map(object v, Dictionary<object, object> map, int level = 0)
        {
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            // Nested values deeper than eight levels are shared with the source rather than
            // copied, while Unity's serializer stops at ten levels.
            if (level > 7 || v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
            if (v is Array a) { var b = Array.CreateInstance(a.GetType().GetElementType(), a.Length); for (int i = 0; i < a.Length; i++) b.SetValue(Map(a.GetValue(i), map, level + 1), i); return b; }
            var t = v.GetType();
            if (v is IList l && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            { var n2 = (IList)Activator.CreateInstance(t); foreach (var x in l) n2.Add(Map(x, map, level + 1)); return n2; }
            if (!Storable(t) || t.Assembly == engineAsm) return v;
            var c = RuntimeHelpers.GetUninitializedObject(t);
            for (var k = t; k != null && k != typeof(object); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) f.SetValue(c, Map(f.GetValue(v), map, level + 1));
            return c;
        }

        // Stands in for scene and prefab data: null serialized references get fresh objects before Awake
        // (a game component: the first under the object itself, else in its scene, shown or hidden).
        // A field named as a prefab gets a prefab outside the scene, with the game class its name gives.
        const int MaxFillDepth = 3;
        static int depth;
        internal static readonly Dictionary<Component, int> depthOf = new Dictionary<Component, int>(ReferenceEqualityComparer.Instance);
        internal static void Fill(Component c)
        {
            int saved = depth;
            if (depthOf.Remove(c, out var d)) depth = d;
            try { FillFields(c); } finally { depth = saved; }
        }

        static void FillFields(Component c)
        {
            if (c.GetType().Assembly == engineAsm) return;
            foreach (var f in Fields(c.GetType()).Where(Serialized).ToList())
            {
                if (f.GetValue(c) != null) continue;
                var t = f.FieldType;
                object v = null;
                bool prefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0, game = EngineBase(t) == typeof(MonoBehaviour);
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component))
                {
                    // Unity would leave an unassigned reference null. Here the search runs through
                    // the object's own subtree, then its root's, then every scene tree, so the
                    // match can sit anywhere in the scene.
                    if (game && !prefab) v = Tree(c.gameObject).Concat(Tree(c.transform.root.gameObject)).Concat(Scene().SelectMany(Tree)).SelectMany(g => g.comps).FirstOrDefault(x => t.IsInstanceOfType(x) && x != c);
                    // Made-up objects are filled in turn. For game classes and prefab fields the
                    // nesting stops at three levels, and deeper references stay null, as Unity
                    // leaves every unassigned one.
                    if (v == null && (!game && !prefab || depth < MaxFillDepth))
                    {
                        depth++;
                        try
                        {
                            var g = prefab ? Resources.Prefab(f.Name, t == typeof(GameObject) ? Resources.TemplateClass(f.Name) : null) : Child(c, f.Name);
                            v = t == typeof(GameObject) ? g : typeof(Transform).IsAssignableFrom(t) ? g.transform : (object)g.GetComponent(t) ?? g.AddComponent(t);
                        }
                        finally { depth--; }
                    }
                }
                else if (typeof(Object).IsAssignableFrom(t)) { if (!t.IsAbstract && t != typeof(Object)) v = Resources.Blank(t, f.Name); }
                else if (t.IsClass && Storable(t) && t.GetConstructor(Type.EmptyTypes) != null) Call(() => v = Activator.CreateInstance(t));
                if (v != null) f.SetValue(c, v);
            }
        }

        // A game class made straight on MonoBehaviour (not on a UI component such as Text) is a scene's manager or screen.
        static Type EngineBase(Type t) { while (t != null && t.Assembly != engineAsm) t = t.BaseType; return t; }

        static GameObject Child(Component c, string name)
        {
            var g = new GameObject(name) { made = true };
            g.transform.SetParent(c.transform, false);
            return g;
        }
    }
}
