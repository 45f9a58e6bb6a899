// Stand-in for the Unity engine (not the real engine): GameObject, the holder of components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        /// <summary>The activeInHierarchy value for which Awake/OnEnable/OnDisable have been delivered.</summary>
        internal bool m_activeState = true;
        internal bool m_destroying;
        private string m_tag = "Untagged";

        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            base.name = name;
            m_transform = (Transform)AddComponentInternal(typeof(Transform));
            EngineHost.RegisterGameObject(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_transform;

        /// <summary>
        /// Any non-empty string is stored as the tag, even one that is not defined as a tag; Unity
        /// throws for a tag that is not defined, while here only null or empty changes, to
        /// "Untagged".
        /// </summary>
        public string tag { get => m_tag; set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        /// <summary>
        /// A tag that is not defined simply gives false in this stub, whereas Unity also logs an
        /// error for it.
        /// </summary>
        public bool CompareTag(string tag) => m_tag == tag;

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed) return false;
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.gameObject.m_activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_destroyed || m_activeSelf == value) return;
            m_activeSelf = value;
            EngineHost.RefreshActive(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null) throw new ArgumentNullException(nameof(componentType));
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.IsInterface)
            {
                Debug.LogError("AddComponent: '" + componentType.FullName + "' is not a concrete Component type.");
                return null;
            }
            if (componentType == typeof(Transform)) return m_transform;
            for (Type t = componentType; t != null && t != typeof(Component); t = t.BaseType)
            {
                // Only m_Type0 of each RequireComponent is read, so a second or third required
                // type is not added here, whereas Unity adds every type the attribute names.
                foreach (RequireComponent req in t.GetCustomAttributes(typeof(RequireComponent), false))
                    if (req.m_Type0 != null && req.m_Type0 != componentType && GetComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract)
                        AddComponent(req.m_Type0);
            }
            Component c = AddComponentInternal(componentType);
            if (c != null && m_activeState && !m_destroyed) EngineHost.AwakeComponent(c);
            return c;
        }

        private Component AddComponentInternal(Type type)
        {
            Component c;
            Component.s_pendingOwner = this;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            finally { Component.s_pendingOwner = null; }
            c.m_gameObject = this;
            m_components.Add(c);
            EngineHost.RegisterComponent(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            CollectInChildren(type, includeInactive, list, true);
            return list.FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            CollectInChildren(type, includeInactive, list, false);
            return list.ToArray();
        }

        /// <summary>Depth first over this object and its transform children. Like Unity, objects that are
        /// inactive in the hierarchy are skipped unless includeInactive.</summary>
        private bool CollectInChildren(Type type, bool includeInactive, List<Component> list, bool firstOnly)
        {
            if (m_destroyed || (!includeInactive && !activeInHierarchy)) return false;
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                    if (firstOnly) return true;
                }
            foreach (Transform child in m_transform.m_children.ToArray())
                if (child.gameObject.CollectInChildren(type, includeInactive, list, firstOnly) && firstOnly) return true;
            return false;
        }

        // ---- messages ----

        public void SendMessage(string methodName) => SendMessageCore(methodName, null, false, false);
        public void SendMessage(string methodName, object value) => SendMessageCore(methodName, value, true, false);
        public void SendMessageUpwards(string methodName, object value) => SendMessageCore(methodName, value, true, true);

        private void SendMessageCore(string methodName, object value, bool hasValue, bool upwards)
        {
            int received = 0;
            for (GameObject go = this; go != null; go = upwards ? go.m_transform.m_parent?.gameObject : null)
                if (go.activeInHierarchy)   // as in Unity, inactive objects get no messages
                    foreach (Component c in go.m_components.ToArray())
                        if (!c.m_destroyed && EngineHost.SendMessageTo(c, methodName, value, hasValue)) received++;
            if (received == 0) Debug.LogWarning("SendMessage " + methodName + " has no receiver!");
        }

        // ---- lookup ----

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineHost.LiveGameObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy) continue;
                if (parts.Length == 1) return go;
                Transform t = go.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null here and an empty array below, unlike Unity, where
        /// both lookups throw for a tag that is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineHost.LiveGameObjects().Where(g => g.m_tag == tag && g.activeInHierarchy).ToArray();

        /// <summary>A named object with a MeshFilter, MeshRenderer and a fitting collider when those stand-in types exist.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            // Capsule and Cylinder get no collider in this stub, whereas Unity gives both a
            // CapsuleCollider; Plane and Quad get a MeshCollider, as in Unity.
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            else if (type != PrimitiveType.Capsule && type != PrimitiveType.Cylinder) go.AddComponent<MeshCollider>();
            return go;
        }

        // ---- destruction and cloning ----

        internal void DestroyInternal()
        {
            if (m_destroyed || m_destroying) return;
            m_destroying = true;
            Component[] comps = m_components.ToArray();
            foreach (Component c in comps) EngineHost.DisableForDestroy(c);
            foreach (Component c in comps)
                if (c.m_awoken && !c.m_destroyed) EngineHost.CallMessage(c, "OnDestroy");
            foreach (Component c in comps) { c.m_destroyed = true; EngineHost.StopEverything(c); }
            foreach (Transform child in m_transform.m_children.ToArray()) child.gameObject.DestroyInternal();
            m_destroyed = true;
            m_activeState = false;
            m_transform.m_parent?.m_children.Remove(m_transform);
            EngineHost.UnregisterGameObject(this);
        }

        /// <summary>Copies this object, its components (memberwise) and its children. Awake/OnEnable run on the copy when active.</summary>
        internal GameObject CloneTree(Transform parent)
        {
            var copy = new GameObject(parent == null ? name + "(Clone)" : name) { layer = layer, isStatic = isStatic, m_tag = m_tag };
            copy.m_activeSelf = m_activeSelf;
            copy.m_activeState = false;
            Transform ct = copy.m_transform;
            ct.m_localPosition = m_transform.m_localPosition;
            ct.m_localRotation = m_transform.m_localRotation;
            ct.m_localScale = m_transform.m_localScale;
            if (parent != null) { ct.m_parent = parent; parent.m_children.Add(ct); }
            var map = new Dictionary<Component, Component>();
            foreach (Component c in m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component cc = c.CloneFor(copy);
                copy.m_components.Add(cc);
                EngineHost.RegisterComponent(cc);
            }
            foreach (Transform child in m_transform.m_children) child.gameObject.CloneTree(ct);
            if (parent == null) EngineHost.RefreshActive(copy);
            return copy;
        }
    }
}
