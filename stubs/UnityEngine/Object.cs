// Part of the stand-in for the Unity engine: Object (null-on-destroy, Destroy, Instantiate, Find) and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value ?? ""; }
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && destroyed;
        public override int GetHashCode() => id;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
            Engine.ScheduleDestroy(obj, t);
        }
        // There is a single scene that is never unloaded.
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, position, rotation);

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
    }

    // Copies objects as Instantiate does: serialized fields copied, references into the copied hierarchy remapped.
    static class Cloner
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();

        internal static Object Clone(Object original, Vector3 pos, Quaternion rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = original is Material m ? new Material(m) : (Object)ShallowCopy(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject srcRoot = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            GameObject root = CopyTree(srcRoot, map, pairs);
            root.name = srcRoot.name + "(Clone)";
            foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
            root.transform.localPositionRaw = pos; root.transform.localRotationRaw = rot;
            Engine.Register(root);
            if (root.activeInHierarchy && !Engine.deferWake) Engine.Activate(root);
            return (Object)map[original];
        }

        // As the engine's serializer leaves them: no null strings, arrays, lists or serializable classes.
        internal static void InitDefaults(object o, int depth = 0)
        {
            var t = o.GetType();
            if (depth > 7 || t.Assembly == typeof(Object).Assembly || t.IsValueType) return;
            foreach (var f in Fields(t))
            {
                if (f.GetValue(o) != null) continue;
                var ft = f.FieldType;
                object v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
                    : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(ft)
                    : ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(ft) : null;
                if (v == null) continue;
                f.SetValue(o, v);
                if (!(v is string) && !(v is IEnumerable)) InitDefaults(v, depth + 1);
            }
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, false);
            go.tag = src.tag; go.layer = src.layer; go.activeSelfRaw = src.activeSelf;
            map[src] = go;
            foreach (var c in src.components)
            {
                Component d;
                if (c is Transform st)
                {
                    d = go.transform;
                    if (st is RectTransform) d = go.ReplaceTransform(new RectTransform());
                    var dt = (Transform)d;
                    dt.localPositionRaw = st.localPosition; dt.localRotationRaw = st.localRotation; dt.localScaleRaw = st.localScale;
                }
                else
                {
                    d = (Component)Activator.CreateInstance(c.GetType(), true);
                    d.gameObject = go;
                    go.components.Add(d);
                    if (c is Behaviour sb) ((Behaviour)d).enabledRaw = sb.enabled;
                }
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform child in src.transform)
            {
                var cgo = CopyTree(child.gameObject, map, pairs);
                cgo.transform.parentRaw = go.transform;
                go.transform.children.Add(cgo.transform);
            }
            return go;
        }

        static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var fs)) return fs;
            var list = new List<FieldInfo>();
            bool engine = t.Assembly == typeof(Object).Assembly;
            for (var ty = t; ty != null && ty != typeof(Object) && ty != typeof(Component) && ty != typeof(Behaviour) && ty != typeof(MonoBehaviour) && ty != typeof(Transform); ty = ty.BaseType)
                foreach (var f in ty.GetFields(Inst))
                {
                    if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    bool serialized = engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                    if (serialized && (engine || Serializable(f.FieldType))) list.Add(f);
                }
            return fieldCache[t] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            // Any struct passes this check. Unity serializes a custom struct only when the struct
            // is marked [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested containers such as int[][] or List<int[]> pass here by recursion. Unity's
            // serializer skips jagged arrays and containers of containers.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) nl.Add(CopyValue(e, map));
                return nl;
            }
            if ((v.GetType().Attributes & TypeAttributes.Serializable) == 0 || v is IEnumerable) return v;
            var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
            CopyFields(v, copy, map);
            return copy;
        }

        internal static object ShallowCopy(object o) =>
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only the single-type constructor exists here. Unity's RequireComponent also takes two or
        /// three types, which it keeps in m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type t) { m_Type0 = t; }
    }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
}
