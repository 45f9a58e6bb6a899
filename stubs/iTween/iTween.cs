// Stand-in for the iTween animation package (not the real package): the members the compiled
// files use. Each tween is an iTween component added to the animated GameObject; it advances in
// Update by Time.deltaTime along the chosen easing curve and reports through SendMessage by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>The easing curves an animation can follow.</summary>
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad,
        easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine,
        easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc,
        linear, spring,
        easeInBounce, easeOutBounce, easeInOutBounce,
        easeInBack, easeOutBack, easeInOutBack,
        easeInElastic, easeOutElastic, easeInOutElastic
    }

    /// <summary>What happens when a tween reaches its end: finish, restart, or run back.</summary>
    public enum LoopType { none, loop, pingPong }

    /// <summary>Stops every running animation.</summary>
    public static void Stop()
    {
        foreach (iTween tween in FindObjectsOfType<iTween>())
            Destroy(tween);
    }

    // ---- public API ----

    /// <summary>Builds the argument table from alternating key/value pairs (keys case-insensitive).</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        if (args == null) return table;
        if (args.Length % 2 != 0)
            Debug.LogError("iTween.Hash: an odd number of arguments; the last one is ignored.");
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[Convert.ToString(args[i], CultureInfo.InvariantCulture)] = args[i + 1];
        return table;
    }

    /// <summary>Moves to "position" (Vector3 or Transform) or "x"/"y"/"z"; world space unless "islocal".</summary>
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Move);

    /// <summary>Rotates to "rotation" (Euler Vector3 or Transform) or "x"/"y"/"z" along the shortest way.</summary>
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Rotate);

    /// <summary>Scales (local scale) to "scale" (Vector3 or Transform) or "x"/"y"/"z".</summary>
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Scale);

    /// <summary>Fades material / GUITexture alpha to "alpha" (or "amount"), children too unless "includechildren" is false.</summary>
    public static void FadeTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Fade);

    /// <summary>Runs "from" to "to" (float, Vector2, Vector3, Color or Rect) and sends each value to "onupdate".</summary>
    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Value);

    /// <summary>Ramps an AudioSource ("audiosource" or the target's) to "volume" and/or "pitch".</summary>
    public static void AudioTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Audio);

    /// <summary>Sets an AudioSource to "volume"/"pitch" at once and ramps it back to its present values.</summary>
    public static void AudioFrom(GameObject target, Hashtable args) => Launch(target, args, Kind.AudioFrom);

    /// <summary>Stops every animation on one GameObject.</summary>
    public static void Stop(GameObject target)
    {
        if (target == null) return;
        foreach (iTween tween in target.GetComponents<iTween>())
            Destroy(tween);
    }

    /// <summary>Stops every animation whose "name" equals the given one.</summary>
    public static void StopByName(string name)
    {
        foreach (iTween tween in FindObjectsOfType<iTween>())
            if (tween.m_name == name)
                Destroy(tween);
    }

    // ---- one tween ----

    private enum Kind { Move, Rotate, Scale, Fade, Value, Audio, AudioFrom }

    private Kind m_kind;
    private Hashtable m_args;
    private string m_name;
    private float m_time = 1f;
    private float m_delay;
    private EaseType m_ease = EaseType.easeOutExpo;
    private LoopType m_loop = LoopType.none;
    private bool m_isLocal;
    private bool m_ignoreTimeScale;
    private bool m_started;
    private bool m_reverse;
    private float m_elapsed;

    // start and end values, captured when the delay is over
    private object m_from, m_to;
    private AudioSource m_audio;
    private readonly List<KeyValuePair<object, Color>> m_fadeTargets = new List<KeyValuePair<object, Color>>();

    private static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        if (target == null) { Debug.LogError("iTween: no target GameObject."); return; }
        args = args ?? Hash();

        // A new tween of the same kind on the same object replaces the older one (values are independent).
        if (kind != Kind.Value)
            foreach (iTween old in target.GetComponents<iTween>())
                if (old.m_kind == kind || (IsAudio(kind) && IsAudio(old.m_kind)))
                    Destroy(old);

        iTween tween = target.AddComponent<iTween>();
        tween.Setup(kind, args);
    }

    private static bool IsAudio(Kind k) => k == Kind.Audio || k == Kind.AudioFrom;

    private void Setup(Kind kind, Hashtable args)
    {
        m_kind = kind;
        m_args = args;
        m_name = args["name"] as string;
        if (args.Contains("time")) m_time = ToFloat(args["time"]);
        if (args.Contains("delay")) m_delay = ToFloat(args["delay"]);
        if (args.Contains("easetype")) m_ease = ParseEnum(args["easetype"], m_ease);
        if (args.Contains("looptype")) m_loop = ParseEnum(args["looptype"], m_loop);
        if (args.Contains("islocal")) m_isLocal = Convert.ToBoolean(args["islocal"], CultureInfo.InvariantCulture);
        if (args.Contains("ignoretimescale")) m_ignoreTimeScale = Convert.ToBoolean(args["ignoretimescale"], CultureInfo.InvariantCulture);

        if (kind == Kind.AudioFrom)
        {
            // the "from" values apply at once, the tween leads back to the present ones
            m_audio = FindAudio();
            if (m_audio != null)
            {
                m_to = new Vector2(m_audio.volume, m_audio.pitch);
                m_from = new Vector2(args.Contains("volume") ? ToFloat(args["volume"]) : m_audio.volume,
                                     args.Contains("pitch") ? ToFloat(args["pitch"]) : m_audio.pitch);
                ApplyAudio((Vector2)m_from);
            }
        }
    }

    private void Update()
    {
        if (m_args == null) return;
        float dt = m_ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;

        if (!m_started)
        {
            m_delay -= dt;
            if (m_delay > 0f) return;
            m_started = true;
            Begin();
            Callback(m_args, "onstart", null, false);
            if (this == null || !enabled) return;
            dt = 0f;
        }

        m_elapsed += dt;
        float t = m_time > 0f ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
        float p = t >= 1f ? 1f : Ease(m_ease, t);
        if (m_reverse) p = 1f - p;
        object value = Apply(p);
        Callback(m_args, "onupdate", value, m_kind == Kind.Value);
        if (this == null) return;

        if (t < 1f) return;
        switch (m_loop)
        {
            case LoopType.loop:
                m_elapsed = 0f;
                break;
            case LoopType.pingPong:
                m_elapsed = 0f;
                m_reverse = !m_reverse;
                break;
            default:
                // finished: removed first, so the callback may start or stop tweens freely
                Hashtable args = m_args;
                m_args = null;
                Destroy(this);
                Callback(args, "oncomplete", null, false);
                break;
        }
    }

    /// <summary>Captures the start values and works out the end values.</summary>
    private void Begin()
    {
        Transform tr = transform;
        switch (m_kind)
        {
            case Kind.Move:
            {
                Vector3 start = m_isLocal ? tr.localPosition : tr.position;
                m_from = start;
                m_to = EndVector(start, "position", t => m_isLocal ? t.localPosition : t.position);
                break;
            }
            case Kind.Rotate:
            {
                Vector3 start = m_isLocal ? tr.localEulerAngles : tr.eulerAngles;
                Vector3 end = EndVector(start, "rotation", t => m_isLocal ? t.localEulerAngles : t.eulerAngles);
                // go the shortest way round on every axis
                m_from = start;
                m_to = new Vector3(start.x + ShortAngle(start.x, end.x), start.y + ShortAngle(start.y, end.y),
                                   start.z + ShortAngle(start.z, end.z));
                break;
            }
            case Kind.Scale:
            {
                Vector3 start = tr.localScale;
                m_from = start;
                m_to = EndVector(start, "scale", t => t.localScale);
                break;
            }
            case Kind.Fade:
            {
                bool children = !m_args.Contains("includechildren") || Convert.ToBoolean(m_args["includechildren"], CultureInfo.InvariantCulture);
                IEnumerable<Renderer> renderers = children ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>();
                foreach (Renderer r in renderers)
                    foreach (Material m in r.materials)
                        if (m != null) m_fadeTargets.Add(new KeyValuePair<object, Color>(m, m.color));
                IEnumerable<GUITexture> textures = children ? GetComponentsInChildren<GUITexture>() : GetComponents<GUITexture>();
                foreach (GUITexture g in textures)
                    m_fadeTargets.Add(new KeyValuePair<object, Color>(g, g.color));
                float start = m_fadeTargets.Count > 0 ? m_fadeTargets[0].Value.a : 1f;
                m_from = start;
                m_to = m_args.Contains("alpha") ? ToFloat(m_args["alpha"]) : m_args.Contains("amount") ? ToFloat(m_args["amount"]) : 0f;
                break;
            }
            case Kind.Value:
            {
                m_from = Normalize(m_args["from"]);
                m_to = Normalize(m_args["to"]);
                if (m_from == null || m_to == null || m_from.GetType() != m_to.GetType())
                {
                    Debug.LogError("iTween.ValueTo: \"from\" and \"to\" must both be float, Vector2, Vector3, Color or Rect.");
                    m_from = m_to = null;
                }
                break;
            }
            case Kind.Audio:
            {
                m_audio = FindAudio();
                if (m_audio == null) break;
                m_from = new Vector2(m_audio.volume, m_audio.pitch);
                m_to = new Vector2(m_args.Contains("volume") ? ToFloat(m_args["volume"]) : m_audio.volume,
                                   m_args.Contains("pitch") ? ToFloat(m_args["pitch"]) : m_audio.pitch);
                break;
            }
        }
    }

    /// <summary>Sets the animated property to the point p (0 = start, 1 = end) and returns the value.</summary>
    private object Apply(float p)
    {
        if (m_from == null || m_to == null) return null;
        switch (m_kind)
        {
            case Kind.Move:
            {
                Vector3 v = LerpV3((Vector3)m_from, (Vector3)m_to, p);
                if (m_isLocal) transform.localPosition = v; else transform.position = v;
                return v;
            }
            case Kind.Rotate:
            {
                Vector3 v = LerpV3((Vector3)m_from, (Vector3)m_to, p);
                if (m_isLocal) transform.localEulerAngles = v; else transform.eulerAngles = v;
                return v;
            }
            case Kind.Scale:
            {
                Vector3 v = LerpV3((Vector3)m_from, (Vector3)m_to, p);
                transform.localScale = v;
                return v;
            }
            case Kind.Fade:
            {
                float a = Mathf.LerpUnclamped((float)m_from, (float)m_to, p);
                foreach (KeyValuePair<object, Color> kv in m_fadeTargets)
                {
                    Color c = kv.Value;
                    c.a = a;
                    if (kv.Key is Material m) m.color = c;
                    else if (kv.Key is GUITexture g && g != null) g.color = c;
                }
                return a;
            }
            case Kind.Value:
                return LerpValue(m_from, m_to, p);
            case Kind.Audio:
            case Kind.AudioFrom:
            {
                Vector2 v = new Vector2(Mathf.LerpUnclamped(((Vector2)m_from).x, ((Vector2)m_to).x, p),
                                        Mathf.LerpUnclamped(((Vector2)m_from).y, ((Vector2)m_to).y, p));
                ApplyAudio(v);
                return v;
            }
        }
        return null;
    }

    private void ApplyAudio(Vector2 volumeAndPitch)
    {
        if (m_audio == null) return;
        m_audio.volume = volumeAndPitch.x;
        m_audio.pitch = volumeAndPitch.y;
    }

    private AudioSource FindAudio()
    {
        AudioSource source = m_args["audiosource"] as AudioSource;
        if (source == null) source = GetComponent<AudioSource>();
        if (source == null) Debug.LogError("iTween: no AudioSource on " + gameObject.name + ".");
        return source;
    }

    /// <summary>The end vector from the Vector3/Transform under key, else from "x"/"y"/"z" over the start.</summary>
    private Vector3 EndVector(Vector3 start, string key, Func<Transform, Vector3> fromTransform)
    {
        object v = m_args[key];
        if (v is Vector3 v3) return v3;
        if (v is Vector2 v2) return new Vector3(v2.x, v2.y, start.z);
        if (v is Transform t) return fromTransform(t);
        if (v is GameObject go) return fromTransform(go.transform);
        Vector3 end = start;
        if (m_args.Contains("x")) end.x = ToFloat(m_args["x"]);
        if (m_args.Contains("y")) end.y = ToFloat(m_args["y"]);
        if (m_args.Contains("z")) end.z = ToFloat(m_args["z"]);
        return end;
    }

    /// <summary>Sends a callback message: key names the method, key+"target" the receiver, key+"params" the argument.</summary>
    private void Callback(Hashtable args, string key, object value, bool sendValue)
    {
        if (args == null) return;
        object method = args[key];
        if (method == null) return;
        GameObject receiver = args[key + "target"] as GameObject;
        if (receiver == null) receiver = m_owner;
        if (receiver == null) return;
        bool hasParam = args.Contains(key + "params");
        object param = hasParam ? args[key + "params"] : value;

        if (method is string name)
        {
            if (hasParam || sendValue) receiver.SendMessage(name, param);
            else receiver.SendMessage(name);
        }
        else if (method is Delegate d)
        {
            try { d.DynamicInvoke(d.Method.GetParameters().Length == 0 ? null : new[] { param }); }
            catch (Exception e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    private GameObject m_owner;

    private void Awake() => m_owner = gameObject;

    // ---- helpers ----

    private static float ToFloat(object o) =>
        o is string s ? float.Parse(s, CultureInfo.InvariantCulture) : Convert.ToSingle(o, CultureInfo.InvariantCulture);

    private static T ParseEnum<T>(object o, T fallback) where T : struct
    {
        if (o is T t) return t;
        if (o is string s && Enum.TryParse(s, true, out T parsed)) return parsed;
        if (o is int i) return (T)Enum.ToObject(typeof(T), i);
        Debug.LogError("iTween: '" + o + "' is no " + typeof(T).Name + ".");
        return fallback;
    }

    private static object Normalize(object o)
    {
        if (o is float || o is Vector2 || o is Vector3 || o is Color || o is Rect) return o;
        if (o is int || o is double || o is long || o is short || o is decimal) return Convert.ToSingle(o, CultureInfo.InvariantCulture);
        return null;
    }

    private static object LerpValue(object a, object b, float p)
    {
        switch (a)
        {
            case float fa: return Mathf.LerpUnclamped(fa, (float)b, p);
            case Vector2 va: { Vector2 vb = (Vector2)b; return new Vector2(Mathf.LerpUnclamped(va.x, vb.x, p), Mathf.LerpUnclamped(va.y, vb.y, p)); }
            case Vector3 va: return LerpV3(va, (Vector3)b, p);
            case Color ca:
            {
                Color cb = (Color)b;
                return new Color(Mathf.LerpUnclamped(ca.r, cb.r, p), Mathf.LerpUnclamped(ca.g, cb.g, p),
                                 Mathf.LerpUnclamped(ca.b, cb.b, p), Mathf.LerpUnclamped(ca.a, cb.a, p));
            }
            case Rect ra:
            {
                Rect rb = (Rect)b;
                return new Rect(Mathf.LerpUnclamped(ra.x, rb.x, p), Mathf.LerpUnclamped(ra.y, rb.y, p),
                                Mathf.LerpUnclamped(ra.width, rb.width, p), Mathf.LerpUnclamped(ra.height, rb.height, p));
            }
        }
        return null;
    }

    private static Vector3 LerpV3(Vector3 a, Vector3 b, float p) =>
        new Vector3(Mathf.LerpUnclamped(a.x, b.x, p), Mathf.LerpUnclamped(a.y, b.y, p), Mathf.LerpUnclamped(a.z, b.z, p));

    /// <summary>The signed difference from a to b in degrees, within -180..180.</summary>
    private static float ShortAngle(float a, float b)
    {
        float d = (b - a) % 360f;
        if (d > 180f) d -= 360f;
        if (d < -180f) d += 360f;
        return d;
    }

    /// <summary>The eased progress for t in 0..1 (0 at the start, 1 at the end; may overshoot).</summary>
    private static float Ease(EaseType ease, float t)
    {
        const float PI = (float)Math.PI;
        switch (ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return In(t, 2);
            case EaseType.easeOutQuad: return Out(t, 2);
            case EaseType.easeInOutQuad: return InOut(t, 2);
            case EaseType.easeInCubic: return In(t, 3);
            case EaseType.easeOutCubic: return Out(t, 3);
            case EaseType.easeInOutCubic: return InOut(t, 3);
            case EaseType.easeInQuart: return In(t, 4);
            case EaseType.easeOutQuart: return Out(t, 4);
            case EaseType.easeInOutQuart: return InOut(t, 4);
            case EaseType.easeInQuint: return In(t, 5);
            case EaseType.easeOutQuint: return Out(t, 5);
            case EaseType.easeInOutQuint: return InOut(t, 5);
            case EaseType.easeInSine: return 1f - Mathf.Cos(t * PI / 2f);
            case EaseType.easeOutSine: return Mathf.Sin(t * PI / 2f);
            case EaseType.easeInOutSine: return (1f - Mathf.Cos(PI * t)) / 2f;
            case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInOutExpo:
                if (t <= 0f) return 0f;
                if (t >= 1f) return 1f;
                return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
            case EaseType.easeInCirc: return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
            case EaseType.easeOutCirc: return Mathf.Sqrt(Mathf.Max(0f, 1f - (t - 1f) * (t - 1f)));
            case EaseType.easeInOutCirc:
                return t < 0.5f ? (1f - Mathf.Sqrt(Mathf.Max(0f, 1f - 4f * t * t))) / 2f
                                : (Mathf.Sqrt(Mathf.Max(0f, 1f - (2f * t - 2f) * (2f * t - 2f))) + 1f) / 2f;
            case EaseType.spring:
                // a damped swing about the end that settles exactly on it
                return 1f - Mathf.Cos(4.5f * PI * t) * Mathf.Exp(-6f * t) * (1f - t);
            case EaseType.easeInBounce: return 1f - Bounce(1f - t);
            case EaseType.easeOutBounce: return Bounce(t);
            case EaseType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
            case EaseType.easeInBack: return BackIn(t, 1.70158f);
            case EaseType.easeOutBack: return 1f - BackIn(1f - t, 1.70158f);
            case EaseType.easeInOutBack:
                return t < 0.5f ? BackIn(2f * t, 1.70158f * 1.525f) / 2f : (2f - BackIn(2f - 2f * t, 1.70158f * 1.525f)) / 2f;
            case EaseType.easeInElastic: return 1f - ElasticOut(1f - t);
            case EaseType.easeOutElastic: return ElasticOut(t);
            case EaseType.easeInOutElastic:
                return t < 0.5f ? (1f - ElasticOut(1f - 2f * t)) / 2f : (1f + ElasticOut(2f * t - 1f)) / 2f;
        }
        return t;
    }

    private static float In(float t, int n) => Mathf.Pow(t, n);
    private static float Out(float t, int n) => 1f - Mathf.Pow(1f - t, n);
    private static float InOut(float t, int n) => t < 0.5f ? Mathf.Pow(2f * t, n) / 2f : 1f - Mathf.Pow(2f - 2f * t, n) / 2f;
    private static float BackIn(float t, float s) => t * t * ((s + 1f) * t - s);

    private static float Bounce(float t)
    {
        const float k = 7.5625f, d = 2.75f;
        if (t < 1f / d) return k * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
        t -= 2.625f / d;
        return k * t * t + 0.984375f;
    }

    private static float ElasticOut(float t)
    {
        if (t <= 0f) return 0f;
        if (t >= 1f) return 1f;
        return Mathf.Pow(2f, -10f * t) * Mathf.Sin((10f * t - 0.75f) * (2f * (float)Math.PI / 3f)) + 1f;
    }
}
