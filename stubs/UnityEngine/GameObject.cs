// Part of the stand-in for the Unity engine: GameObject (components, activation, tags, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only RequireReceiver is defined, unlike Unity, which also has DontRequireReceiver.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool activeSelfRaw = true;
        internal bool isAsset;
        Transform _transform;

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform => _transform;
        public GameObject gameObject => this;

        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            _transform = new Transform { gameObject = this };
            components.Add(_transform);
            if (register) Engine.Register(this);
        }

        internal Transform ReplaceTransform(Transform t)
        {
            var old = _transform;
            t.gameObject = this;
            t.localPositionRaw = old.localPosition; t.localRotationRaw = old.localRotation; t.localScaleRaw = old.localScale;
            t.parentRaw = old.parentRaw;
            if (old.parentRaw != null) old.parentRaw.children[old.parentRaw.children.IndexOf(old)] = t;
            foreach (var c in old.children) { c.parentRaw = t; t.children.Add(c); }
            old.children.Clear();
            components[components.IndexOf(old)] = t;
            old.destroyed = true;
            return _transform = t;
        }

        public bool activeSelf => activeSelfRaw;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset) return false;
                for (var t = _transform; t != null; t = t.parentRaw)
                    if (!t.gameObject.activeSelfRaw) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfRaw == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfRaw = value;
            bool now = activeInHierarchy;
            if (Engine.deferWake) return;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }


        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return _transform;
            // Only m_Type0 of each RequireComponent is added, unlike Unity, which also adds
            // m_Type1 and m_Type2.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (type == typeof(RectTransform))
                return _transform as RectTransform ?? ReplaceTransform(new RectTransform());
            var c = (Component)Activator.CreateInstance(type, true);
            if (Engine.deferWake) Cloner.InitDefaults(c);
            c.gameObject = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c)) return c; return null; }
        public Component GetComponent(string type) { foreach (var c in components) if (c.GetType().Name == type) return c; return null; }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool inactive)
        {
            if (!inactive && !go.activeInHierarchy) return;
            list.AddRange(go.components.OfType<T>());
            foreach (var ch in go._transform.children.ToArray()) Collect(ch.gameObject, list, inactive);
        }

        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
                received |= Engine.CallByName(mb, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        static IEnumerable<GameObject> Live => Engine.objects.Where(g => g.activeInHierarchy);
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var g in Live)
                    if (g.name == parts[0] && (!name.StartsWith("/") || g._transform.parentRaw == null))
                    {
                        var t = g._transform.Find(string.Join("/", parts.Skip(1)));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Live.FirstOrDefault(g => g.name == name);
        }
        /// <summary>
        /// An undefined tag gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Live.FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Live.Where(g => g.tag == tag).ToArray();
    }
}
