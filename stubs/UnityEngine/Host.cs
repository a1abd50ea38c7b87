// Part of the stand-in for the Unity engine: the Host, which drives the player loop for the start and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 30f;

        // Destroys every object without callbacks, restarts the game's statics and clears time, input, resources, invokes,
        // coroutines, the quit flag and the Random seed; reloads PlayerPrefs from CUBIQ_DATA.
        public static void Reset()
        {
            Engine.Reset();
            Input.Reset();
            Resources.Clear();
            Application.quit = false;
            Application.lastURL = null;
            Time.timeScale = 1f;
            Screen.SetResolution(1080, 1920, false);
            Random.Reseed();
            GUILayout.labels.Clear();
            PlayerPrefs.Load();
            RestartStatics();
        }

        // A new start of the player: the statics of the game's and the plugins' code back as at program start
        // (their values, and the contents of the lists and dictionaries they started with), taken at the first Reset.
        static List<(FieldInfo field, object value, object[] contents)> starts;

        static void RestartStatics()
        {
            if (starts == null)
            {
                starts = new List<(FieldInfo, object, object[])>();
                foreach (string name in new[] { "Plugins", "Assembly-CSharp" })
                {
                    Assembly assembly;
                    try { assembly = Assembly.Load(name); } catch (System.IO.FileNotFoundException) { continue; }
                    foreach (var type in assembly.GetTypes())
                    {
                        if (type.ContainsGenericParameters) continue;
                        RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                        foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            if (field.IsLiteral || field.IsInitOnly) continue;
                            object value = field.GetValue(null);
                            object[] contents = value is IList list && !list.IsFixedSize ? list.Cast<object>().ToArray()
                                : value is IDictionary map ? map.Cast<DictionaryEntry>().Cast<object>().ToArray() : null;
                            starts.Add((field, value, contents));
                        }
                    }
                }
                return;
            }
            foreach (var (field, value, contents) in starts)
            {
                if (value is IList list && contents != null) { list.Clear(); foreach (object item in contents) list.Add(item); }
                else if (value is IDictionary map) { map.Clear(); foreach (DictionaryEntry entry in contents) map.Add(entry.Key, entry.Value); }
                field.SetValue(null, value);
            }
        }

        // Runs build() without waking anything, then wakes the active objects as a scene load does.
        public static void LoadScene(Action build)
        {
            Engine.deferWake = true;
            try { build(); }
            finally { Engine.deferWake = false; }
            Engine.WakeAll();
        }

        public static void Frame() => Engine.Frame();

        // Frames until `seconds` of (unscaled) game time have passed, or the game quits.
        public static void Run(float seconds)
        {
            double end = Engine.unscaledTime + seconds - 1e-6;
            while (Engine.unscaledTime < end && !HasQuit) Engine.Frame();
        }

        public static void SetMouse(Vector3 screenPosition, bool held, bool down, bool up)
        {
            Input.pos = screenPosition;
            Input.nextHeld = held; Input.nextDown = down; Input.nextUp = up;
        }

        public static void PressKey(KeyCode key) => Input.nextKeys.Add(key);

        public static void TypeText(string text) => Input.nextText += text;

        public static void SendMouseDown(GameObject go) => Engine.SendMouse(go, "OnMouseDown");
        public static void SendMouseUp(GameObject go) => Engine.SendMouse(go, "OnMouseUp");

        // Resources.Load(path) returns obj; a GameObject becomes an asset (a prefab): out of the scene, not updated.
        public static void RegisterResource(string path, Object obj)
        {
            if (obj is GameObject go && !go.isAsset) { go.transform.SetParentRaw(null); Engine.MakeAsset(go); }
            Resources.registered[path] = obj;
        }

        public static void Seed(int seed) => Random.Seed(seed);
        public static bool HasQuit => Application.quit;
        public static string LastOpenedURL => Application.lastURL;
    }
}
