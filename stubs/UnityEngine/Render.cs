// Stand-in for the Unity engine: rendering, particles, animation, audio and IMGUI keep their state and draw or sound nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material mat;
        public Material material { get => mat ?? (mat = new Material { name = name }); set => mat = value; }
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class TrailRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public float lengthScale { get; set; }
        public float velocityScale { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        internal float arc = 360;
        internal MinMaxCurve rate;
        bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        /// <summary>
        /// Play() and Stop() without an argument act on this system only, unlike Unity, where they
        /// default to including child systems.
        /// </summary>
        public void Play(bool withChildren) { foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) p.playing = true; }
        public void Stop() => playing = false;
        public void Stop(bool withChildren) { foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) p.playing = false; }
        public void Pause() => playing = false;
        public void Pause(bool withChildren) => Stop(withChildren);
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public EmissionModule emission => new EmissionModule { ps = this };
        public ShapeModule shape => new ShapeModule { ps = this };
        [Obsolete("startColor property is deprecated. Use main.startColor instead.")]
        public Color startColor { get; set; } = Color.white;
        [Obsolete("startSize property is deprecated. Use main.startSize instead.")]
        public float startSize { get; set; } = 1;
        [Obsolete("startLifetime property is deprecated. Use main.startLifetime instead.")]
        public float startLifetime { get; set; } = 5;
        [Obsolete("startDelay property is deprecated. Use main.startDelay instead.")]
        public float startDelay { get; set; }
        [Obsolete("emissionRate property is deprecated. Use emission.rateOverTime instead.")]
        public float emissionRate { get => rate.constant; set => rate = new MinMaxCurve(value); }

        // Module structs write through to their particle system, as in Unity.
        public struct EmissionModule
        {
            internal ParticleSystem ps;
            [Obsolete("rate property is deprecated. Use rateOverTime or rateOverDistance instead.")]
            public MinMaxCurve rate { get => ps.rate; set => ps.rate = value; }
        }
        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public float arc { get => ps.arc; set => ps.arc = value; }
        }
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
        }
    }

    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal string lastTrigger;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var b) && b;
        /// <summary>
        /// A trigger is only recorded as the last name set; no state machine consumes it, so it
        /// stays until the next SetTrigger or Rebind.
        /// </summary>
        public void SetTrigger(string name) => lastTrigger = name;
        public void Rebind() { bools.Clear(); lastTrigger = null; }
    }

    public sealed class AudioClip : Object
    {
        public bool UnloadAudioData() => true;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>
        /// isPlaying turns true even with no clip and stays true until Stop or Pause, unlike Unity,
        /// where a missing clip plays nothing and a non-looping clip stops by itself.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main => Engine.Live(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");
        public float orthographicSize { get; set; } = 5;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    public sealed class CanvasRenderer : Component { }
    public sealed class Canvas : Behaviour { }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle box { get; set; } = new GUIStyle();
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { }
        /// <summary>
        /// Any name gives a fresh default style, unlike Unity, which looks the name up in the
        /// current skin.
        /// </summary>
        public static implicit operator GUIStyle(string str) => new GUIStyle();
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
    }

    public sealed class GUILayoutOption { }

    // IMGUI: OnGUI is never called headless; these only let the debug panels compile and run as no-ops.
    public class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; set; } = ScriptableObject.CreateInstance<GUISkin>();
        // The label a host click names: the button or toggle drawn with it in the next OnGUI pass answers it.
        static string pressed;
        internal static bool Press(string label) { pressed = label; Engine.Each("OnGUI"); bool hit = pressed == null; pressed = null; return hit; }
        static bool Hit(string text) { if (pressed != text) return false; pressed = null; return true; }
        public static bool Button(Rect position, string text) => Hit(text);
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) => Hit(text) ? !value : value;
    }

    public class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        /// <summary>
        /// Never reports a click, even for a label passed to Press, unlike GUI.Button here and
        /// unlike Unity, where it returns true when clicked.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) => selected;
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Accepts any name, unlike Unity, where SetFloat returns false for a parameter the mixer
        /// does not expose; GetFloat then gives false only for names never set.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object { }
}
