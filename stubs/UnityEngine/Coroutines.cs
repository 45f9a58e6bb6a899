// Stand-in for the Unity engine (not the real engine): yield instructions understood by the coroutine scheduler in EngineLoop.cs.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>Handle of a running coroutine; yielding it waits until it has finished.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_methodName;
        internal bool m_done;
        internal Coroutine m_nestedParent;            // set when started by `yield return someIEnumerator`
        internal readonly List<Coroutine> m_waiters = new List<Coroutine>();
        // what the coroutine waits for
        internal EngineHost.WaitKind m_wait;
        internal int m_resumeFrame;
        internal float m_resumeTime;
        internal object m_waitObject;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A yield that keeps the coroutine waiting while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
}
