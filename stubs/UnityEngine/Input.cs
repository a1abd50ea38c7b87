// Part of the stand-in for the Unity engine: Input, set by the Host one frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static Vector3 pos;
        internal static bool nextHeld, nextDown, nextUp, held, down, up;
        internal static readonly HashSet<KeyCode> nextKeys = new(), keys = new();
        internal static string nextText = "", text = "";

        public static Vector3 mousePosition => pos;
        /// <summary>
        /// Only mouse button 0 is tracked here, so buttons 1 and 2 always give false, while Unity
        /// reports the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKey(KeyCode key) => keys.Contains(key) || key == KeyCode.Mouse0 && held;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) || key == KeyCode.Mouse0 && down;
        public static bool anyKeyDown => keys.Count > 0 || down || text.Length > 0;
        public static string inputString => text;

        internal static void BeginFrame()
        {
            held = nextHeld || nextDown; down = nextDown; up = nextUp;
            keys.Clear(); keys.UnionWith(nextKeys); text = nextText;
            nextHeld = nextDown = nextUp = false; nextKeys.Clear(); nextText = "";
        }
        internal static void EndFrame()
        {
            held = down = up = false; keys.Clear(); text = "";
        }
        internal static void Reset()
        {
            EndFrame(); nextHeld = nextDown = nextUp = false; nextKeys.Clear(); nextText = "";
            pos = Vector3.zero;
        }
    }
}
