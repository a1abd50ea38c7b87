// Part of the stand-in for the Unity engine: Resources. ScriptableObjects come from Resources/<path>.json
// next to the program, registered objects come back as registered, other art is a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new();
        static readonly Dictionary<(string, Type), Object> cache = new();

        static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");
        static string Last(string path) => path.Substring(path.LastIndexOf('/') + 1);

        internal static void Clear() { registered.Clear(); cache.Clear(); }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out var r) && type.IsInstanceOfType(r)) return r;
            if (cache.TryGetValue((path, type), out var c)) return c;
            Object o;
            // ScriptableObjects are read from JSON and give null when the file is missing; any
            // other type gets a placeholder even where no such asset exists, unlike Unity, which
            // returns null for an asset it cannot find.
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string file = Path.Combine(Folder, path + ".json");
                if (!File.Exists(file)) return null;
                using var doc = JsonDocument.Parse(File.ReadAllText(file));
                o = (Object)FromJson(doc.RootElement, type);
            }
            else o = Placeholder(Last(path), type == typeof(Object) ? typeof(GameObject) : type);
            if (o != null) { o.name = Last(path); cache[(path, type)] = o; }
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            path = path.TrimEnd('/');
            var list = registered.Where(kv => (kv.Key == path || kv.Key.StartsWith(path + "/")) && type.IsInstanceOfType(kv.Value))
                .OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => kv.Value).ToList();
            string dir = Path.Combine(Folder, path);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                    list.Add(Load(path + "/" + Path.GetFileNameWithoutExtension(f), type));
            return list.Where(o => o != null).ToArray();
        }

        static Object Placeholder(string name, Type type)
        {
            if (type == typeof(GameObject)) { var go = new GameObject(name, false); go.isAsset = true; return go; }
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2) { name = name };
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(2, 2) { name = name }, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            if (type == typeof(AudioClip)) return AudioClip.Create(name, 44100, 1, 44100, false);
            if (type == typeof(Material)) return new Material(Shader.Find("Standard"));
            if (typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            return (Object)Activator.CreateInstance(type, true);
        }

        // An object field written as a name: a registered object (by path or by name) or what Load gives.
        static Object Reference(string s, Type type)
        {
            if (registered.TryGetValue(s, out var r) && type.IsInstanceOfType(r)) return r;
            var byName = registered.Values.FirstOrDefault(o => o.name == s && type.IsInstanceOfType(o));
            return byName ?? Load(s, type);
        }

        static object FromJson(JsonElement e, Type type)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (type.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString(), true) : Enum.ToObject(type, e.GetInt64());
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.GetBoolean();
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(e.GetDouble(), type);
            if (typeof(Object).IsAssignableFrom(type) && e.ValueKind == JsonValueKind.String) return Reference(e.GetString(), type);
            if (e.ValueKind == JsonValueKind.Array)
            {
                Type el = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = e.EnumerateArray().Select(x => FromJson(x, el)).ToList();
                if (type.IsArray) { var a = Array.CreateInstance(el, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(type);
                foreach (var x in items) l.Add(x);
                return l;
            }
            if (e.ValueKind != JsonValueKind.Object)
            {
                // Types such as obscured numbers convert implicitly from a plain value.
                foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.Name == "op_Implicit" && m.ReturnType == type))
                {
                    var pt = m.GetParameters()[0].ParameterType;
                    if (pt == typeof(Object) || pt == type) continue;
                    try { return m.Invoke(null, new[] { FromJson(e, pt) }); } catch (Exception) { }
                }
                throw new FormatException("Cannot read " + e.GetRawText() + " as " + type.Name);
            }
            object obj = typeof(ScriptableObject).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) != null || type.IsValueType
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            Cloner.InitDefaults(obj);
            foreach (var p in e.EnumerateObject())
            {
                var f = type.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) f.SetValue(obj, FromJson(p.Value, f.FieldType));
                else type.GetProperty(p.Name)?.SetValue(obj, FromJson(p.Value, type.GetProperty(p.Name).PropertyType));
            }
            return obj;
        }
    }
}
