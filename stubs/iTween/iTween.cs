// Stand-in for the iTween animation package (not the real package): the members the compiled
// files use. Each tween is an iTween component added to the animated GameObject; it advances in
// Update by Time.deltaTime along the chosen easing curve and reports through SendMessage by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Runs tweens as iTween components on the target: Launch adds one, the first Update records start
/// and end values, each later Update moves the property along the easing curve, and the component
/// removes itself at the end before sending "oncomplete". Only "name", "time", "easetype", the end
/// value and the "onupdate"/"oncomplete" callback keys are read, so keys such as "delay",
/// "looptype", "speed", "islocal" and the separate "x", "y", "z" axes are ignored in this stub,
/// unlike iTween, which honours them.
/// </summary>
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
        // An odd argument count silently drops the last key here, whereas iTween's Hash logs an
        // error and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[Convert.ToString(args[i], CultureInfo.InvariantCulture)] = args[i + 1];
        return table;
    }

    /// <summary>Moves (world position) to the Vector3 "position".</summary>
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Move);

    /// <summary>Rotates (world Euler angles) to the Vector3 "rotation" along the shortest way.</summary>
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Rotate);

    /// <summary>Scales (local scale) to the Vector3 "scale".</summary>
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Scale);

    /// <summary>Fades material / GUITexture alpha, children included, to "alpha".</summary>
    public static void FadeTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Fade);

    /// <summary>Runs "from" to "to" (float or Vector3) and sends each value to "onupdate".</summary>
    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Value);

    /// <summary>Ramps the target's AudioSource to "volume".</summary>
    public static void AudioTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Audio);

    /// <summary>Sets the target's AudioSource to "volume" at once and ramps it back to its present volume.</summary>
    public static void AudioFrom(GameObject target, Hashtable args) => Launch(target, args, Kind.AudioFrom);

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
    private EaseType m_ease = EaseType.easeOutExpo;
    private bool m_started;
    private float m_elapsed;

    // start and end values, captured on the first Update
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
        // A boxed int or double under "time" makes this cast throw in this stub, while iTween
        // converts int and double arguments to float before using them; the same holds for the
        // "volume" and "alpha" casts below.
        if (args.Contains("time")) m_time = (float)args["time"];
        if (args.Contains("easetype")) m_ease = (EaseType)args["easetype"];

        if (kind == Kind.AudioFrom)
        {
            // the "from" volume applies at once, the tween leads back to the present one
            m_audio = FindAudio();
            if (m_audio != null)
            {
                m_to = m_audio.volume;
                m_from = args.Contains("volume") ? (float)args["volume"] : m_audio.volume;
                ApplyAudio((float)m_from);
            }
        }
    }

    private void Update()
    {
        if (m_args == null) return;
        float dt = Time.deltaTime;

        if (!m_started)
        {
            m_started = true;
            Begin();
            dt = 0f;
        }

        m_elapsed += dt;
        float t = m_time > 0f ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
        float p = t >= 1f ? 1f : Ease(m_ease, t);
        object value = Apply(p);
        Callback(m_args, "onupdate", value, m_kind == Kind.Value);
        if (this == null) return;

        if (t < 1f) return;
        // finished: removed first, so the callback may start or stop tweens freely
        Hashtable args = m_args;
        m_args = null;
        Destroy(this);
        Callback(args, "oncomplete", null, false);
    }

    /// <summary>Captures the start values and works out the end values.</summary>
    private void Begin()
    {
        Transform tr = transform;
        switch (m_kind)
        {
            case Kind.Move:
            {
                Vector3 start = tr.position;
                m_from = start;
                m_to = EndVector(start, "position");
                break;
            }
            case Kind.Rotate:
            {
                Vector3 start = tr.eulerAngles;
                Vector3 end = EndVector(start, "rotation");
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
                m_to = EndVector(start, "scale");
                break;
            }
            case Kind.Fade:
            {
                // Children are always included here, and any "includechildren" argument is
                // ignored, unlike iTween, where that key can turn child fading off.
                foreach (Renderer r in GetComponentsInChildren<Renderer>())
                    foreach (Material m in r.materials)
                        if (m != null) m_fadeTargets.Add(new KeyValuePair<object, Color>(m, m.color));
                foreach (GUITexture g in GetComponentsInChildren<GUITexture>())
                    m_fadeTargets.Add(new KeyValuePair<object, Color>(g, g.color));
                float start = m_fadeTargets.Count > 0 ? m_fadeTargets[0].Value.a : 1f;
                m_from = start;
                m_to = m_args.Contains("alpha") ? (float)m_args["alpha"] : 0f;
                break;
            }
            case Kind.Value:
            {
                m_from = Normalize(m_args["from"]);
                m_to = Normalize(m_args["to"]);
                if (m_from == null || m_to == null || m_from.GetType() != m_to.GetType())
                {
                    Debug.LogError("iTween.ValueTo: \"from\" and \"to\" must both be float or Vector3.");
                    m_from = m_to = null;
                }
                break;
            }
            case Kind.Audio:
            {
                m_audio = FindAudio();
                if (m_audio == null) break;
                m_from = m_audio.volume;
                m_to = m_args.Contains("volume") ? (float)m_args["volume"] : m_audio.volume;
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
                transform.position = v;
                return v;
            }
            case Kind.Rotate:
            {
                Vector3 v = LerpV3((Vector3)m_from, (Vector3)m_to, p);
                transform.eulerAngles = v;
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
                float v = Mathf.LerpUnclamped((float)m_from, (float)m_to, p);
                ApplyAudio(v);
                return v;
            }
        }
        return null;
    }

    private void ApplyAudio(float volume)
    {
        if (m_audio == null) return;
        m_audio.volume = volume;
    }

    private AudioSource FindAudio()
    {
        AudioSource source = GetComponent<AudioSource>();
        if (source == null) Debug.LogError("iTween: no AudioSource on " + gameObject.name + ".");
        return source;
    }

    /// <summary>The end vector: the Vector3 under key, else the start.</summary>
    private Vector3 EndVector(Vector3 start, string key) => m_args[key] is Vector3 v ? v : start;

    /// <summary>Sends a callback message: key names the method, key+"target" the receiver, key+"params" the argument.</summary>
    private void Callback(Hashtable args, string key, object value, bool sendValue)
    {
        if (args == null) return;
        object method = args[key];
        if (method == null) return;
        GameObject receiver = args[key + "target"] as GameObject;
        if (receiver == null) receiver = gameObject;
        if (receiver == null) return;
        bool hasParam = args.Contains(key + "params");
        object param = hasParam ? args[key + "params"] : value;

        if (method is string name)
        {
            if (hasParam || sendValue) receiver.SendMessage(name, param);
            else receiver.SendMessage(name);
        }
    }

    // ---- helpers ----

    private static object Normalize(object o) => o is float || o is Vector3 ? o : null;

    private static object LerpValue(object a, object b, float p)
    {
        switch (a)
        {
            case float fa: return Mathf.LerpUnclamped(fa, (float)b, p);
            case Vector3 va: return LerpV3(va, (Vector3)b, p);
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
