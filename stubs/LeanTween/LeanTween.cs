// Stand-in for LeanTween: tweens advance with the engine's frames (through StubLoop) on scaled or unscaled time and fire their callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInCirc, easeOutCirc,
    easeOutSine, easeInBack, easeOutBack, easeInOutBack, easeOutElastic, easeOutBounce
}

public class LTEvent
{
    public int id;
    public object data;

    public LTEvent(int id, object data)
    {
        this.id = id;
        this.data = data;
    }
}

// Cubic curves in groups of four points: start, end control, start control, end.
public class LTBezierPath
{
    Vector3[] pts;

    public LTBezierPath(Vector3[] pts)
    {
        this.pts = pts;
    }

    public Vector3 point(float ratio)
    {
        int curves = pts.Length / 4;
        int i = Math.Min((int)(ratio * curves), curves - 1);
        float t = ratio * curves - i, u = 1 - t;
        Vector3 p0 = pts[i * 4], c1 = pts[i * 4 + 2], c2 = pts[i * 4 + 1], p3 = pts[i * 4 + 3];
        return p0 * (u * u * u) + c1 * (3 * u * u * t) + c2 * (3 * u * t * t) + p3 * (t * t * t);
    }
}

public class LTDescr
{
    static int lastId;
    public int uniqueId = ++lastId;
    internal GameObject gameObject;
    internal UnityEngine.Object target;
    internal float time, delay, passed;
    internal bool done, useUnscaled, pingPong, started;
    internal Func<Action<float>> begin;
    internal Action<float> onUpdate;
    Action<float> apply;
    LeanTweenType ease;
    Action onComplete, onStart;
    Action<object> onCompleteParam;
    object param;

    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnscaled) { this.useUnscaled = useUnscaled; return this; }
    public LTDescr setLoopPingPong() { pingPong = true; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnComplete(Action<object> onComplete, object param) { onCompleteParam = onComplete; this.param = param; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
    public LTDescr setOrientToPath(bool orient) { return this; }

    internal void Step()
    {
        // A tween whose object was destroyed ends without its callbacks, as in LeanTween.
        if (target is not null && target == null) { done = true; return; }
        float dt = useUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0)
        {
            delay -= dt;
            if (delay > 0) return;
            dt = -delay;
        }
        if (!started)
        {
            started = true;
            if (onStart != null) onStart();
            apply = begin();
        }
        passed += dt;
        float t = time <= 0 ? 1 : passed / time;
        if (pingPong)
        {
            t %= 2;
            apply(Ease(t > 1 ? 2 - t : t));
            return;
        }
        if (t > 1) t = 1;
        apply(Ease(t));
        if (t < 1) return;
        done = true;
        if (onComplete != null) onComplete();
        if (onCompleteParam != null) onCompleteParam(param);
    }

    float Ease(float t)
    {
        const float s = 1.70158f, s2 = s * 1.525f;
        switch (ease)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return -t * (t - 2);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: t -= 1; return t * t * t + 1;
            case LeanTweenType.easeInCirc: return 1 - MathF.Sqrt(1 - t * t);
            case LeanTweenType.easeOutCirc: t -= 1; return MathF.Sqrt(1 - t * t);
            case LeanTweenType.easeOutSine: return MathF.Sin(t * MathF.PI / 2);
            case LeanTweenType.easeInBack: return t * t * ((s + 1) * t - s);
            case LeanTweenType.easeOutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
            case LeanTweenType.easeInOutBack:
                t *= 2;
                if (t < 1) return 0.5f * t * t * ((s2 + 1) * t - s2);
                t -= 2; return 0.5f * (t * t * ((s2 + 1) * t + s2) + 2);
            case LeanTweenType.easeOutElastic:
                return t <= 0 || t >= 1 ? t : MathF.Pow(2, -10 * t) * MathF.Sin((t * 10 - 0.75f) * (2 * MathF.PI / 3)) + 1;
            case LeanTweenType.easeOutBounce:
                const float n = 7.5625f, d = 2.75f;
                if (t < 1 / d) return n * t * t;
                if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                t -= 2.625f / d; return n * t * t + 0.984375f;
            default: return t;
        }
    }
}

public class LeanTween
{
    static List<LTDescr> tweens = new List<LTDescr>();
    static Dictionary<int, List<Action<LTEvent>>> listeners = new Dictionary<int, List<Action<LTEvent>>>();

    // Called once a frame by StubLoop; tweens added by callbacks start on the next frame.
    internal static void Update()
    {
        foreach (var d in tweens.ToArray())
            if (!d.done) StubLoop.Run(d.Step);
        tweens.RemoveAll(d => d.done);
    }

    internal static void Clear()
    {
        tweens.Clear();
        listeners.Clear();
    }

    static LTDescr Add(GameObject go, UnityEngine.Object target, float time, Func<Action<float>> begin)
    {
        StubLoop.Ensure();
        var d = new LTDescr { gameObject = go, target = target, time = time, begin = begin };
        tweens.Add(d);
        return d;
    }

    static LTDescr Tween<T>(GameObject go, UnityEngine.Object target, float time, Func<T> get, Action<T> set, Func<T, T, float, T> lerp, T to)
    {
        return Add(go, target, time, () => { T from = get(); return e => set(lerp(from, to, e)); });
    }

    static float F(float a, float b, float t) => a + (b - a) * t;
    static Vector3 V(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    static Color C(Color a, Color b, float t) => new Color(F(a.r, b.r, t), F(a.g, b.g, t), F(a.b, b.b, t), F(a.a, b.a, t));
    static Vector3 With(Vector3 v, int axis, float f)
    {
        if (axis == 0) v.x = f; else if (axis == 1) v.y = f; else v.z = f;
        return v;
    }
    static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

    static LTDescr Vec(GameObject go, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to) => Tween(go, go, time, get, set, V, to);
    static LTDescr Coord(GameObject go, float time, Func<Vector3> get, Action<Vector3> set, int axis, float to) =>
        Tween(go, go, time, () => Axis(get(), axis), f => set(With(get(), axis, f)), F, to);
    static LTDescr Col(GameObject go, UnityEngine.Object target, float time, Func<Color> get, Action<Color> set, Color to) => Tween(go, target, time, get, set, C, to);
    static LTDescr Alpha(GameObject go, UnityEngine.Object target, float time, Func<Color> get, Action<Color> set, float to) =>
        Tween(go, target, time, () => get().a, a => { var c = get(); c.a = a; set(c); }, F, to);

    // A sprite or else a UI graphic on the object.
    static LTDescr Paint(GameObject go, float time, Color? to, float alphaTo)
    {
        var sr = go.GetComponent<SpriteRenderer>();
        if (sr != null)
            return to.HasValue ? Col(go, sr, time, () => sr.color, c => sr.color = c, to.Value) : Alpha(go, sr, time, () => sr.color, c => sr.color = c, alphaTo);
        var g = go.GetComponent<Graphic>();
        return to.HasValue ? Col(go, g, time, () => g.color, c => g.color = c, to.Value) : Alpha(go, g, time, () => g.color, c => g.color = c, alphaTo);
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time) => Vec(go, time, () => go.transform.localScale, v => go.transform.localScale = v, to);
    public static LTDescr scale(RectTransform rt, Vector3 to, float time) => scale(rt.gameObject, to, time);
    public static LTDescr scaleX(GameObject go, float to, float time) => Coord(go, time, () => go.transform.localScale, v => go.transform.localScale = v, 0, to);
    public static LTDescr scaleY(GameObject go, float to, float time) => Coord(go, time, () => go.transform.localScale, v => go.transform.localScale = v, 1, to);
    public static LTDescr move(GameObject go, Vector3 to, float time) => Vec(go, time, () => go.transform.position, v => go.transform.position = v, to);
    public static LTDescr move(GameObject go, Vector2 to, float time) => move(go, new Vector3(to.x, to.y, go.transform.position.z), time);
    public static LTDescr move(RectTransform rt, Vector3 to, float time) =>
        Vec(rt.gameObject, time, () => new Vector3(rt.anchoredPosition.x, rt.anchoredPosition.y, 0), v => rt.anchoredPosition = v, to);
    public static LTDescr move(GameObject go, LTBezierPath path, float time) => Add(go, go, time, () => e => go.transform.position = path.point(e));
    public static LTDescr moveY(GameObject go, float to, float time) => Coord(go, time, () => go.transform.position, v => go.transform.position = v, 1, to);
    public static LTDescr moveLocal(GameObject go, Vector3 to, float time) => Vec(go, time, () => go.transform.localPosition, v => go.transform.localPosition = v, to);
    public static LTDescr moveLocalX(GameObject go, float to, float time) => Coord(go, time, () => go.transform.localPosition, v => go.transform.localPosition = v, 0, to);
    public static LTDescr moveLocalY(GameObject go, float to, float time) => Coord(go, time, () => go.transform.localPosition, v => go.transform.localPosition = v, 1, to);
    public static LTDescr rotate(GameObject go, Vector3 to, float time) => Vec(go, time, () => go.transform.eulerAngles, v => go.transform.eulerAngles = v, to);
    public static LTDescr rotateLocal(GameObject go, Vector3 to, float time) => Vec(go, time, () => go.transform.localEulerAngles, v => go.transform.localEulerAngles = v, to);
    public static LTDescr alpha(GameObject go, float to, float time) => Paint(go, time, null, to);
    public static LTDescr alphaCanvas(CanvasGroup cg, float to, float time) => Tween(cg.gameObject, cg, time, () => cg.alpha, a => cg.alpha = a, F, to);
    public static LTDescr alphaText(RectTransform rt, float to, float time)
    {
        var text = rt.GetComponent<Text>();
        return Alpha(rt.gameObject, text, time, () => text.color, c => text.color = c, to);
    }
    public static LTDescr color(GameObject go, Color to, float time) => Paint(go, time, to, 0);
    public static LTDescr color(RectTransform rt, Color to, float time) => Paint(rt.gameObject, time, to, 0);
    public static LTDescr colorText(RectTransform rt, Color to, float time)
    {
        var text = rt.GetComponent<Text>();
        return Col(rt.gameObject, text, time, () => text.color, c => text.color = c, to);
    }
    public static LTDescr value(GameObject go, float from, float to, float time)
    {
        LTDescr d = null;
        d = Add(go, go, time, () => e => { if (d.onUpdate != null) d.onUpdate(F(from, to, e)); });
        return d;
    }
    public static LTDescr delayedCall(float delay, Action callback) => Add(null, null, delay, () => e => { }).setOnComplete(callback);

    public static void cancel(GameObject go)
    {
        foreach (var d in tweens)
            if (d.gameObject == go) d.done = true;
    }

    public static void cancel(int uniqueId)
    {
        foreach (var d in tweens)
            if (d.uniqueId == uniqueId) d.done = true;
    }

    public static void addListener(int eventId, Action<LTEvent> callback)
    {
        StubLoop.Ensure();
        if (!listeners.TryGetValue(eventId, out var list))
            listeners[eventId] = list = new List<Action<LTEvent>>();
        list.Add(callback);
    }

    public static bool dispatchEvent(int eventId)
    {
        if (!listeners.TryGetValue(eventId, out var list)) return false;
        foreach (var callback in list.ToArray())
            callback(new LTEvent(eventId, null));
        return true;
    }
}
