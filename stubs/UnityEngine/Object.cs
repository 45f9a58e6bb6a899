// Stand-in for the Unity engine (not the real engine): the base of every engine object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61,
    }

    public class Object
    {
        private static int s_nextId;
        private int m_instanceId;
        private string m_name = "";
        internal volatile bool m_destroyed;

        public Object() { m_instanceId = Interlocked.Increment(ref s_nextId); }

        public virtual string name { get => m_name; set => m_name = value ?? ""; }

        public HideFlags hideFlags { get; set; }

        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => m_instanceId;
        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            var o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        // ---- destruction ----

        public static void DestroyImmediate(Object obj) => Destroy(obj);
        /// <summary>
        /// The allowDestroyingAssets flag is ignored in this stub, so assets are destroyed like any
        /// other object, unlike Unity, which refuses to destroy an asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Destroy(obj);

        /// <summary>Destroys at once (Unity waits for the end of the frame).</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyInternal();
            else if (obj is Transform tr) Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject '" + tr.gameObject.name + "' instead.");
            else if (obj is Component c) c.DestroyComponent();
            else obj.m_destroyed = true;
        }

        /// <summary>
        /// An empty body in this stub, unlike Unity, where the target object survives the loading
        /// of a new scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // ---- cloning ----

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return go.CloneTree(null);
            Object copy = original.CloneObject();
            copy.m_name = original.name + "(Clone)";
            return copy;
        }

        internal Object CloneObject()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_instanceId = Interlocked.Increment(ref s_nextId);
            copy.m_destroyed = false;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        // ---- lookup over the live world ----

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object[] FindObjectsOfType(Type type) => EngineHost.FindAll(type, false).ToArray();

        public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.FindAll(typeof(T), false).Cast<T>().ToArray();
    }
}
