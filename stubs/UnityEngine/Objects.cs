// Stand-in for the Unity engine: objects, the GameObject/Component/Transform tree and component messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName;
        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objName;
        internal virtual void SetName(string v) => objName = v;
        internal static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override string ToString() => name + " (" + GetType().FullName + ")";
        internal Object Copy() { var o = (Object)MemberwiseClone(); o.destroyed = false; return o; }
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (!Dead(obj)) Engine.destroyQueue.Add((obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }
        public static Object Instantiate(Object original) => Engine.Clone(original);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.Live(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Engine.Live(type).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        // made: scene or prefab data made by the engine (scene table, filled references, prefabs, their clones).
        internal bool self = true, keep, asset, made = Engine.building;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            SetName(name);
            Engine.objects.Add(this);
            var t = new RectTransform { go = this };
            comps.Add(t);
        }
        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy => self && !destroyed && (transform.p == null || transform.p.gameObject.activeInHierarchy);
        // Active in a scene: prefab assets from Resources are outside every scene and run no messages.
        internal bool Live => activeInHierarchy && !transform.root.gameObject.asset;
        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = Live;
            self = value;
            if (was != Live) Engine.Activation(this, !was);
        }
        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault() ?? (T)(object)Supply(typeof(T));
        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType) ?? Supply(type);
        // The scene and prefab files are not written: a component asked of an object made from them is taken to be there.
        Component Supply(Type t) => made && !destroyed && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) ? AddComponent(t) : null;
        public Component GetComponent(string type) => comps.FirstOrDefault(c => c.GetType().Name == type);
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Engine.Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            Engine.Added(c);
            return c;
        }
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool any = false;
            foreach (var mb in comps.OfType<MonoBehaviour>().ToList())
                if (Engine.Msg(mb.GetType(), methodName) != null) { any = true; Engine.Send(mb, methodName, value); }
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public static GameObject Find(string name) => Headless.FindByPath(name, true);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live(typeof(GameObject)).Cast<GameObject>().Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        internal override string GetName() => go?.name;
        internal override void SetName(string v) => go.name = v;
        public Transform transform => go.transform;
        public GameObject gameObject => go;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            for (var t = transform; t != null; t = t.p)
                foreach (var mb in t.gameObject.comps.OfType<MonoBehaviour>().ToList())
                    if (Engine.Msg(mb.GetType(), methodName) != null) { any = true; Engine.Send(mb, methodName, value); }
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour mb && mb.awoken && go.Live) Engine.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => on && go.Live;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!go.Live) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); return null; }
            var c = new Coroutine { owner = this, root = routine };
            c.stack.Push(routine);
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }
        // The string form runs this object's method of that name; only the string form of StopCoroutine stops it (as in Unity).
        public Coroutine StartCoroutine(string methodName)
        {
            var c = StartCoroutine((IEnumerator)GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null));
            if (c != null) c.method = methodName;
            return c;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.coroutines) if (c.owner == (object)this && c.root == routine) c.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == (object)this) routine.done = true; }
        public void StopCoroutine(string methodName) { foreach (var c in Engine.coroutines) if (c.owner == (object)this && c.method == methodName) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == (object)this) c.done = true; }
        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Timer { owner = this, method = methodName, at = Time.time + time, rate = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.invokes.Add(new Engine.Timer { owner = this, method = methodName, at = Time.time + time, rate = repeatRate });
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) { var o = (ScriptableObject)Activator.CreateInstance(type, true); o.name = ""; return o; }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform p;
        internal readonly List<Transform> kids = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        Vector3 lossyScale => p == null ? localScale : Vector3.Scale(p.lossyScale, localScale);
        public Vector3 position
        {
            // World position adds the parent's scaled offset but ignores parent rotation, unlike
            // Unity, which also rotates the local offset by the parent's rotation.
            get => p == null ? localPosition : p.position + Vector3.Scale(p.lossyScale, localPosition);
            set
            {
                if (p == null) { localPosition = value; return; }
                var s = p.lossyScale; var d = value - p.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }
        public Vector3 localEulerAngles { get => localRotation.euler; set => localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        /// <summary>
        /// Euler angles are added and subtracted component by component here, unlike Unity, which
        /// composes parent and local rotations as quaternions; the two agree only when rotating
        /// about one axis.
        /// </summary>
        public Vector3 eulerAngles { get => p == null ? localEulerAngles : p.eulerAngles + localEulerAngles; set => localEulerAngles = p == null ? value : value - p.eulerAngles; }
        public Quaternion rotation { get => Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z); set => eulerAngles = value.euler; }
        public Transform parent { get => p; set => SetParent(value); }
        public Transform root => p == null ? this : p.root;
        public int childCount => kids.Count;
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == p) return;
            bool was = go.Live; var pos = position;
            p?.kids.Remove(this);
            p = parent;
            parent?.kids.Add(this);
            // Only the world position is kept when worldPositionStays is true; Unity also keeps
            // the world rotation and, as far as it can, the world scale.
            if (worldPositionStays) position = pos;
            if (was != go.Live) Engine.Activation(go, !was);
        }
        /// <summary>
        /// An index out of range throws the List exception here, where Unity throws its own
        /// exception for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => kids[index];
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
                if ((t = t.kids.FirstOrDefault(k => k.name == part)) == null) return null;
            return t;
        }
        [Obsolete("FindChild has been deprecated. Use Find instead (UnityUpgradable) -> Find([mscorlib] System.String)", false)]
        public Transform FindChild(string name) => Find(name);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetSiblingIndex(int index)
        {
            if (p == null) return;
            p.kids.Remove(this);
            p.kids.Insert(Math.Max(0, Math.Min(index, p.kids.Count)), this);
        }
        /// <summary>
        /// The axis-angle product is added to the local Euler angles, unlike Unity, which applies a
        /// rotation about the axis in local space; the results agree only for rotation about a
        /// single principal axis.
        /// </summary>
        public void Rotate(Vector3 axis, float angle) => localEulerAngles += axis * angle;
        /// <summary>
        /// The relativeTo argument is ignored, so Space.World rotates like Space.Self here, unlike
        /// Unity, which applies the rotation about world axes.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => localEulerAngles += new Vector3(xAngle, yAngle, zAngle);
        public IEnumerator GetEnumerator() => kids.ToList().GetEnumerator();
    }

    // Every object carries a RectTransform here, as UI objects do in the game's scenes.
    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public void SetSizeWithCurrentAnchors(Axis axis, float size) => sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        public enum Axis { Horizontal, Vertical }
    }
}
