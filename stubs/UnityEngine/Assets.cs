// Stand-in for the Unity engine: Resources, assets, PlayerPrefs, device and platform facts, Debug output, WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Debug
    {
        /// <summary>
        /// Messages go to standard output, one line each with line breaks turned into " | ", not to
        /// Unity's console and log file.
        /// </summary>
        static void Write(string level, object m) => Console.Out.WriteLine(level + (m?.ToString() ?? "Null").Replace("\r", "").Replace("\n", " | "));
        public static void Log(object message) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        /// <summary>
        /// Unlike Unity's full stack trace, only the type name, the message and one frame are
        /// written, with a frame naming a source file (" in /") picked first.
        /// </summary>
        public static void LogException(Exception e) => Write("Exception: ", e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').OrderBy(f => f.Contains(" in /") ? 0 : 1).FirstOrDefault()?.Trim());
    }

    public sealed class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();

        // The repo root: LORVELIN_ROOT, else the first folder up from the working or program folder that holds the game.
        internal static string Root()
        {
            var env = Environment.GetEnvironmentVariable("LORVELIN_ROOT");
            if (!string.IsNullOrEmpty(env)) return env;
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "001_Lorvelin", "Resources")) || File.Exists(Path.Combine(d.FullName, "Lorvelin.sln"))) return d.FullName;
            return Directory.GetCurrentDirectory();
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        /// <summary>
        /// Unity returns null for a missing asset, but here only a TextAsset request can give null.
        /// Other misses get a made-up prefab (for GameObject, component or untyped requests) or a
        /// blank asset, and only .xml, .txt, .json, .bytes and .csv files are read.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (cache.TryGetValue((path, type), out var hit) && hit) return hit;
            string last = path.Split('/').Last();
            Object o = null;
            var dir = Path.Combine(Root(), "001_Lorvelin", "Resources");
            if ((type == typeof(Object) || type == typeof(TextAsset)) && Directory.Exists(dir))
            {
                // Unity matches a Resources path whatever its letter case.
                var f = Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).Where(x => new[] { ".xml", ".txt", ".json", ".bytes", ".csv" }.Contains(Path.GetExtension(x)))
                    .Where(x => string.Equals(Path.GetRelativePath(dir, x)[..^Path.GetExtension(x).Length].Replace('\\', '/'), path, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(x => Path.GetRelativePath(dir, x).StartsWith(path, StringComparison.Ordinal) ? 0 : 1).FirstOrDefault();
                if (f != null) o = new TextAsset(File.ReadAllBytes(f)) { name = last };
            }
            if (o == null && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                var g = Prefab(last, GameClass(last));
                if (Engine.prefabs.TryGetValue(path, out var setup)) Engine.Call(() => setup(g));
                o = type == typeof(Object) || type == typeof(GameObject) ? g : (Object)g.GetComponent(type) ?? g.AddComponent(type);
            }
            else if (o == null && type != typeof(TextAsset)) o = Blank(type, last);
            return cache[(path, type)] = o;
        }
        /// <summary>
        /// Does nothing here, while Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true };

        // A blank placeholder asset (art, sound, materials, data assets) of the requested type.
        internal static Object Blank(Type t, string name)
        {
            var o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }

        // A prefab: an object outside every scene (it runs no messages) carrying the given class.
        internal static GameObject Prefab(string name, Type cls)
        {
            var g = new GameObject(name) { asset = true, made = true };
            if (cls != null) g.AddComponent(cls);
            return g;
        }

        // The class a template field names: "uiLoginRewardItemPrefab" -> UILoginRewardItem, "friendCellPrefab" -> UIControlFriendCell.
        internal static Type TemplateClass(string field)
        {
            var n = System.Text.RegularExpressions.Regex.Replace(field, "prefab", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Trim('_');
            return n.Length == 0 ? null : GameClass(n) ?? GameClass("UI" + n) ?? GameClass("UIControl" + n);
        }

        // The game's MonoBehaviour named as a prefab path's last part, if there is one.
        static Type GameClass(string name)
        {
            if (classes.TryGetValue(name, out var t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().Where(a => a != Engine.engineAsm && !a.IsDynamic).SelectMany(a =>
            {
                try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); }
            }).Where(x => typeof(MonoBehaviour).IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition).ToList();
            return classes[name] = all.FirstOrDefault(x => x.Name == name) ?? all.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public sealed class PlayerPrefs
    {
        internal static Dictionary<string, object> prefs;
        static string file;
        static Dictionary<string, object> P()
        {
            var f = Path.Combine(Engine.DataDir(), "PlayerPrefs.txt");
            if (prefs != null && f == file) return prefs;
            file = f; prefs = new Dictionary<string, object>();
            if (File.Exists(f))
                foreach (var l in File.ReadAllLines(f).Select(l => l.Split('\t')).Where(l => l.Length == 3))
                {
                    string k = Uri.UnescapeDataString(l[1]), v = Uri.UnescapeDataString(l[2]);
                    prefs[k] = l[0] == "i" ? int.Parse(v) : l[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                }
            return prefs;
        }
        /// <summary>
        /// Every set rewrites the whole file at once, where Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        static void Set(string key, object v) { P()[key] = v; Save(); }
        static T Get<T>(string key, T def) => P().TryGetValue(key, out var v) && v is T t ? t : def;
        public static void SetInt(string key, int value) => Set(key, value);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static float GetFloat(string key) => Get(key, 0f);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static string GetString(string key) => Get(key, "");
        public static bool HasKey(string key) => P().ContainsKey(key);
        public static void Save() => File.WriteAllLines(file ?? Path.Combine(Engine.DataDir(), "PlayerPrefs.txt"), P().Select(kv =>
            (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" +
            Uri.EscapeDataString(kv.Value is float fl ? fl.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString())));
    }

    public sealed class Screen
    {
        /// <summary>
        /// Fixed portrait size and density, not the real display's as Unity reports.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 420;
    }

    public sealed class SystemInfo
    {
        /// <summary>
        /// Fixed device facts; only the identifier can change, through LORVELIN_DEVICE_ID.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.GetEnvironmentVariable("LORVELIN_DEVICE_ID") ?? "headless-device-0001";
        public static string deviceModel => "Headless Phone";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => "Android OS 9 / API-28";
    }

    public sealed class Input
    {
        public static bool GetKeyDown(KeyCode key) => false;
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2[] uv { get; } = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect, name = texture?.name };
    }

    public class Texture : Object { }
    public sealed class Texture2D : Texture { }
    public sealed class Font : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material() { }
        public Vector2 mainTextureOffset { get; set; }
        public void SetFloat(string name, float value) => props[name] = value;
        public void SetVector(string name, Vector4 v) => props[name] = v;
    }

    [Obsolete("Use UnityWebRequest, a fully featured replacement which is more efficient and has additional features")]
    public class WWW : CustomYieldInstruction
    {
        // How a request is answered: set by an in-process server stand-in; without one the request fails (no network here).
        public static Func<string, byte[], Dictionary<string, string>, string> Transport;
        readonly int ready;
        /// <summary>
        /// Unlike Unity's network request, the installed Transport answers at once inside the
        /// constructor, and the result shows as done one frame later. With no Transport, it fails
        /// with a warning.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            ready = Time.frameCount + 1;
            if (Transport == null) Debug.LogWarning(error = "WWW: no network here for " + url);
            else try { text = Transport(url, postData, headers) ?? ""; } catch (Exception e) { Debug.LogWarning(error = "WWW: " + e.Message); }
        }
        public string text { get; } = "";
        public string error { get; }
        public override bool keepWaiting => Time.frameCount < ready;
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))));
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name { get; internal set; } }
    public enum LoadSceneMode { Single }
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.level };
        public static void LoadScene(string sceneName) => Engine.QueueLoad(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.QueueLoad(sceneName);
    }
}

// Namespaces the game only imports; a namespace exists in an assembly only through a type in it.
namespace UnityEngine.Networking { internal class Namespace { } }
namespace UnityEngine.Rendering { internal class Namespace { } }
namespace UnityEngine.SocialPlatforms.GameCenter { internal class Namespace { } }
namespace UnityEngine.Assertions { internal class Namespace { } }
namespace UnityEngine.Serialization { internal class Namespace { } }
