// Stand-in for the Unity engine (not the real engine): the world registry, message dispatch, coroutines and the frame loop.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // ---------------------------------------------------------------- public host API

        /// <summary>Set by Application.Quit(); Run() returns when it is set.</summary>
        public static bool QuitRequested;

        /// <summary>Runs one frame: time, work posted to the main thread, Start, FixedUpdate, Update, coroutines, Invoke timers, GUITextures, OnGUI, end of frame.</summary>
        public static void Frame()
        {
            s_mainThread = Thread.CurrentThread;
            s_inFrame = true;
            try
            {
                double now = RealSeconds;
                float udt = (float)Math.Max(0.0, now - s_lastFrameReal);
                s_lastFrameReal = now;
                Time.frameCount++;
                // This stub never caps deltaTime, so a long stall gives one large step; Unity
                // limits it to Time.maximumDeltaTime.
                Time.deltaTime = udt * Time.timeScale;
                Time.time += Time.deltaTime;
                s_endOfFramePhase = false;

                RunPosted();
                InputReplay.Feed();
                List<Event> inputEvents = Input.BeginFrame();

                Behaviour[] snap = s_components.OfType<Behaviour>().ToArray();
                foreach (Behaviour b in snap)
                {
                    if (b.m_startCalled || !Runnable(b)) continue;
                    b.m_startCalled = true;
                    object r = CallMessage(b, "Start");
                    if (r is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e, null);
                }
                // FixedUpdate runs exactly once per frame here, before Update, whatever the
                // elapsed time; Unity runs it zero or more times per frame on a fixed timestep.
                foreach (Behaviour b in snap) if (b.m_startCalled && Runnable(b)) CallMessage(b, "FixedUpdate");
                foreach (Behaviour b in snap) if (b.m_startCalled && Runnable(b)) CallMessage(b, "Update");
                // This stub never sends LateUpdate; Unity calls it after every Update.
                ResumeCoroutines();
                RunInvokes();

                snap = s_components.OfType<Behaviour>().ToArray();
                foreach (Event ev in inputEvents) RunOnGUI(snap, ev, true);
                GUI.BeginOnGUI();
                foreach (GUITexture t in snap.OfType<GUITexture>()) if (t.m_startCalled && Runnable(t)) t.Draw();
                RunOnGUI(snap, null, false);
                Event.current = null;

                s_endOfFramePhase = true;
                ResumeEndOfFrame();
                Sweep();
            }
            finally { s_inFrame = false; }
        }

        /// <summary>Loops Frame() at most ~60 frames a second (or Application.targetFrameRate if lower) until
        /// Application.Quit() or until <paramref name="seconds"/> (&gt; 0) have passed; then sends OnApplicationQuit, destroys every
        /// object still alive and lets the web requests sent meanwhile reach their servers.</summary>
        public static void Run(double seconds)
        {
            var sw = Stopwatch.StartNew();
            while (!QuitRequested && (seconds <= 0 || sw.Elapsed.TotalSeconds < seconds))
            {
                double start = sw.Elapsed.TotalSeconds;
                Frame();
                int fps = Application.targetFrameRate > 0 ? Math.Min(Application.targetFrameRate, 60) : 60;
                double rest = 1.0 / fps - (sw.Elapsed.TotalSeconds - start);
                if (seconds > 0) rest = Math.Min(rest, seconds - sw.Elapsed.TotalSeconds);
                if (rest > 0.001 && !QuitRequested) Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
            SendApplicationQuit();
            DestroyAll();
            WWW.WaitForRequests(TimeSpan.FromSeconds(5));
        }

        /// <summary>Sends OnApplicationQuit to every live component (Run does this on the way out).</summary>
        public static void SendApplicationQuit()
        {
            foreach (Component c in s_components.ToArray())
                if (!c.m_destroyed) CallMessage(c, "OnApplicationQuit");
        }

        /// <summary>Destroys every live object, as the engine does after OnApplicationQuit: each component gets OnDisable and OnDestroy.</summary>
        private static void DestroyAll()
        {
            foreach (GameObject go in LiveGameObjects())
                if (go.transform.parent == null) Object.Destroy(go);
        }

        // ---------------------------------------------------------------- clock

        private static readonly Stopwatch s_clock = Stopwatch.StartNew();
        private static double s_lastFrameReal;
        internal static double RealSeconds => s_clock.Elapsed.TotalSeconds;

        // ---------------------------------------------------------------- registry

        private static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        private static readonly List<Component> s_components = new List<Component>();
        private static Thread s_mainThread = Thread.CurrentThread;
        private static bool s_inFrame;

        internal static bool IsMainThread => Thread.CurrentThread == s_mainThread;

        internal static void RegisterGameObject(GameObject go) { lock (s_gameObjects) s_gameObjects.Add(go); }
        internal static void UnregisterGameObject(GameObject go) { lock (s_gameObjects) s_gameObjects.Remove(go); }
        internal static void RegisterComponent(Component c) { lock (s_components) s_components.Add(c); }

        internal static GameObject[] LiveGameObjects()
        {
            lock (s_gameObjects) return s_gameObjects.Where(g => !g.m_destroyed).ToArray();
        }

        /// <summary>Live components of a type in creation order (only those on active objects unless includeInactive).</summary>
        internal static List<Object> FindAll(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            Component[] comps;
            lock (s_components) comps = s_components.ToArray();
            foreach (Component c in comps)
                if (!c.m_destroyed && type.IsInstanceOfType(c) && c.m_gameObject != null && (includeInactive || c.m_gameObject.activeInHierarchy))
                    result.Add(c);
            return result;
        }

        private static bool Runnable(Behaviour b) =>
            !b.m_destroyed && b.m_awoken && b.enabled && b.m_gameObject != null && b.m_gameObject.activeInHierarchy;

        private static void Sweep()
        {
            lock (s_components) s_components.RemoveAll(c => c.m_destroyed);
            s_coroutines.RemoveAll(c => c.m_done);
            s_invokes.RemoveAll(i => i.Cancelled);
        }

        // ---------------------------------------------------------------- lifecycle

        /// <summary>Awake then OnEnable for a component added to an active object.</summary>
        internal static void AwakeComponent(Component c)
        {
            if (c.m_awoken || c.m_destroyed) return;
            c.m_awoken = true;
            CallMessage(c, "Awake");
            UpdateEnabled(c);
        }

        /// <summary>Delivers Awake/OnEnable/OnDisable after activeInHierarchy may have changed for go and its children.</summary>
        internal static void RefreshActive(GameObject go)
        {
            if (go.m_destroyed) return;
            bool now = go.activeInHierarchy;
            if (now != go.m_activeState)
            {
                go.m_activeState = now;
                foreach (Component c in go.m_components.ToArray())
                {
                    if (go.m_activeState != now) break;
                    if (now) { if (!c.m_awoken) AwakeComponent(c); else UpdateEnabled(c); }
                    else { UpdateEnabled(c); StopCoroutines(c as MonoBehaviour, _ => true); }
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray()) RefreshActive(child.gameObject);
        }

        /// <summary>Sends OnEnable or OnDisable when a Behaviour's effective state changed.</summary>
        internal static void UpdateEnabled(Component c)
        {
            if (!(c is Behaviour b)) return;
            bool want = !b.m_destroyed && b.enabled && b.m_awoken && b.m_gameObject != null && b.m_gameObject.m_activeState;
            if (want == b.m_enableCalled) return;
            b.m_enableCalled = want;
            CallMessage(b, want ? "OnEnable" : "OnDisable");
        }

        internal static void DisableForDestroy(Component c)
        {
            if (c is Behaviour b && b.m_enableCalled)
            {
                b.m_enableCalled = false;
                CallMessage(b, "OnDisable");
            }
        }

        /// <summary>Stops the coroutines and Invoke timers of a component that goes away.</summary>
        internal static void StopEverything(Component c)
        {
            StopCoroutines(c as MonoBehaviour, _ => true);
            CancelInvokes(c as MonoBehaviour, null);
        }

        // ---------------------------------------------------------------- messages by name (reflection, cached per type)

        private static readonly ConcurrentDictionary<(Type, string, int), MethodInfo[]> s_methods = new ConcurrentDictionary<(Type, string, int), MethodInfo[]>();

        private static bool IsEngineBase(Type t) =>
            t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object)
            || t == typeof(ScriptableObject) || t == typeof(object);

        /// <summary>Instance methods with that name and at most maxParameters parameters (one for messages), public or not,
        /// from the most derived type up to (not including) the engine base classes.</summary>
        internal static MethodInfo[] FindMethods(Type type, string name, int maxParameters = 1) => s_methods.GetOrAdd((type, name, maxParameters), key =>
        {
            var list = new List<MethodInfo>();
            for (Type t = key.Item1; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == key.Item2 && !m.IsGenericMethodDefinition && m.GetParameters().Length <= key.Item3) list.Add(m);
            return list.ToArray();
        });

        /// <summary>Calls a parameterless message (Awake, Update, ...) if the object has one; exceptions are logged. Returns its result.</summary>
        internal static object CallMessage(Object target, string name)
        {
            foreach (MethodInfo m in FindMethods(target.GetType(), name))
                if (m.GetParameters().Length == 0) return Invoke(m, target, null);
            return null;
        }

        /// <summary>SendMessage delivery to one component; true when a method of that name was found.</summary>
        internal static bool SendMessageTo(Component c, string name, object value, bool hasValue)
        {
            MethodInfo[] ms = FindMethods(c.GetType(), name);
            if (ms.Length == 0) return false;
            MethodInfo one = ms.FirstOrDefault(m => m.GetParameters().Length == 1 && Accepts(m.GetParameters()[0].ParameterType, value));
            MethodInfo none = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (hasValue && one != null) Invoke(one, c, new[] { value });
            else if (none != null) Invoke(none, c, null);
            else if (one != null) Invoke(one, c, new[] { value });
            else Debug.LogError("SendMessage " + name + ": the argument does not fit the method on " + c.GetType().Name);
            return true;
        }

        private static bool Accepts(Type p, object value) =>
            value == null ? !p.IsValueType || Nullable.GetUnderlyingType(p) != null : p.IsInstanceOfType(value);

        private static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        /// <summary>For StartCoroutine(string): calls the named method and returns its IEnumerator (or logs why not).</summary>
        internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string name, object value)
        {
            MethodInfo[] ms = FindMethods(mb.GetType(), name).Where(m => typeof(IEnumerator).IsAssignableFrom(m.ReturnType)).ToArray();
            MethodInfo m1 = ms.FirstOrDefault(m => m.GetParameters().Length == (value != null ? 1 : 0)) ?? ms.FirstOrDefault();
            if (m1 == null)
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started: no such method on " + mb.GetType().Name);
                return null;
            }
            return (IEnumerator)Invoke(m1, mb, m1.GetParameters().Length == 1 ? new[] { value } : null);
        }

        private static void RunOnGUI(Behaviour[] snap, Event inputEvent, bool shared)
        {
            foreach (Behaviour b in snap)
            {
                if (!b.m_startCalled || !Runnable(b)) continue;
                if (FindMethods(b.GetType(), "OnGUI").Length == 0) continue;
                // Each OnGUI gets one Repaint event per frame here, and no Layout event; Unity
                // also sends a Layout event ahead of each event.
                Event.current = shared ? inputEvent : new Event { type = EventType.Repaint, mousePosition = Input.GuiMousePosition };
                GUI.BeginOnGUI();
                CallMessage(b, "OnGUI");
            }
        }

        // ---------------------------------------------------------------- coroutines

        internal enum WaitKind { NextFrame, Seconds, EndOfFrame, Coroutine, Custom }

        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static bool s_endOfFramePhase;

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: the routine is null."); return null; }
            if (owner.m_destroyed) return null;
            if (owner.m_gameObject != null && !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = methodName };
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
        private static void Advance(Coroutine co)
        {
            for (int guard = 0; ; guard++)
            {
                if (co.m_done) return;
                object current;
                try
                {
                    if (!co.m_routine.MoveNext()) { Finish(co); return; }
                    current = co.m_routine.Current;
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception in coroutine " + (co.m_methodName ?? co.m_routine.GetType().Name) + " of " + co.m_owner.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
                    Finish(co);
                    return;
                }
                co.m_waitObject = null;
                co.m_resumeFrame = Time.frameCount + 1;
                switch (current)
                {
                    case WaitForSeconds w:
                        co.m_wait = WaitKind.Seconds;
                        co.m_resumeTime = Time.time + w.m_seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.m_wait = WaitKind.EndOfFrame;
                        co.m_resumeFrame = s_endOfFramePhase || !s_inFrame ? Time.frameCount + 1 : Time.frameCount;
                        return;
                    case Coroutine other:
                        if (other.m_done) { if (guard < 1000) continue; co.m_wait = WaitKind.NextFrame; return; }
                        co.m_wait = WaitKind.Coroutine;
                        co.m_waitObject = other;
                        other.m_waiters.Add(co);
                        return;
                    case CustomYieldInstruction custom:
                        co.m_wait = WaitKind.Custom;
                        co.m_waitObject = custom;
                        return;
                    case AsyncOperation op:
                        co.m_wait = WaitKind.Custom;
                        co.m_waitObject = op;
                        return;
                    case IEnumerator nested:
                        var child = new Coroutine { m_owner = co.m_owner, m_routine = nested, m_nestedParent = co };
                        s_coroutines.Add(child);
                        Advance(child);
                        if (child.m_done) { if (guard < 1000) continue; co.m_wait = WaitKind.NextFrame; return; }
                        co.m_wait = WaitKind.Coroutine;
                        co.m_waitObject = child;
                        child.m_waiters.Add(co);
                        return;
                    default:
                        co.m_wait = WaitKind.NextFrame;
                        return;
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_done = true;
            Coroutine[] waiters = co.m_waiters.ToArray();
            co.m_waiters.Clear();
            foreach (Coroutine w in waiters)
                if (!w.m_done && w.m_wait == WaitKind.Coroutine && w.m_waitObject == co) Advance(w);
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.m_wait)
            {
                case WaitKind.NextFrame: return Time.frameCount >= co.m_resumeFrame;
                case WaitKind.Seconds: return Time.frameCount >= co.m_resumeFrame && Time.time >= co.m_resumeTime;
                case WaitKind.Custom:
                    try
                    {
                        if (co.m_waitObject is CustomYieldInstruction cy) return !cy.keepWaiting;
                        return ((AsyncOperation)co.m_waitObject).isDone;
                    }
                    catch (Exception e) { Debug.LogException(e); return true; }
                default: return false;
            }
        }

        private static void ResumeCoroutines()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (!co.m_done && Ready(co)) Advance(co);
        }

        private static void ResumeEndOfFrame()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (!co.m_done && co.m_wait == WaitKind.EndOfFrame && Time.frameCount >= co.m_resumeFrame) Advance(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (!co.m_done && ReferenceEquals(co.m_owner, owner) && co.m_nestedParent == null && match(co)) Stop(co);
        }

        /// <summary>Stops a coroutine and the nested ones it runs; coroutines waiting on it go on next frame.</summary>
        private static void Stop(Coroutine co)
        {
            co.m_done = true;
            foreach (Coroutine child in s_coroutines.ToArray())
                if (!child.m_done && child.m_nestedParent == co) Stop(child);
            foreach (Coroutine w in co.m_waiters)
                if (!w.m_done) { w.m_wait = WaitKind.NextFrame; w.m_resumeFrame = Time.frameCount + 1; }
            co.m_waiters.Clear();
        }

        // ---------------------------------------------------------------- Invoke timers

        private sealed class InvokeTimer
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
            public bool Cancelled;
        }

        private static readonly List<InvokeTimer> s_invokes = new List<InvokeTimer>();

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            if (FindMethods(owner.GetType(), method).All(m => m.GetParameters().Length != 0))
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            s_invokes.Add(new InvokeTimer { Owner = owner, Method = method, Time = Time.time + Math.Max(0f, delay), Repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            if (ReferenceEquals(owner, null)) return;
            foreach (InvokeTimer t in s_invokes)
                if (ReferenceEquals(t.Owner, owner) && (method == null || t.Method == method)) t.Cancelled = true;
        }

        private static void RunInvokes()
        {
            foreach (InvokeTimer t in s_invokes.ToArray())
            {
                if (t.Cancelled) continue;
                if (t.Owner.m_destroyed) { t.Cancelled = true; continue; }
                if (t.Owner.m_gameObject != null && !t.Owner.m_gameObject.activeInHierarchy) continue;
                if (Time.time < t.Time) continue;
                if (t.Repeat > 0f) t.Time += t.Repeat; else t.Cancelled = true;
                CallMessage(t.Owner, t.Method);
            }
        }

        // ---------------------------------------------------------------- work handed to the main thread

        private static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();

        /// <summary>Runs the action on the main thread at the start of the next Frame, in the order posted (what network threads received).</summary>
        internal static void PostToMainThread(Action a) => s_posted.Enqueue(a);

        /// <summary>Log callbacks run on the main thread, as in Unity; from other threads they wait for the next Frame.</summary>
        internal static void PostLogCallback(Action a)
        {
            if (IsMainThread) a(); else PostToMainThread(a);
        }

        private static void RunPosted()
        {
            while (s_posted.TryDequeue(out Action a))
            {
                try { a(); } catch (Exception e) { Console.WriteLine("[Error] main-thread callback failed: " + e); }
            }
        }
    }
}
