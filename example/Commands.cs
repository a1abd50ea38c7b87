// The player's side of the start: typed commands a line, turned into input for the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Cubiq {
    public static class Commands {
        const float SwipePixels = 60f;

        /// <summary>
        /// Reads one line at a time and hands each to Execute. Host.HasQuit is checked before every
        /// read, so after a quit no further line is consumed. End of input (ReadLine returning
        /// null) also ends the loop.
        /// </summary>
        public static void Run(TextReader input, TextWriter output) {
            string line;
            while (!Host.HasQuit && (line = input.ReadLine()) != null) {
                Execute(line, output);
            }
        }

        /// <summary>
        /// Only the first space separates the command from its argument, so "tap New Game" gives
        /// command "tap" and rest "New Game". Argument and format errors, including
        /// ArgumentException subclasses, become "error: ..." lines and the next line still runs.
        /// Any other exception leaves Run.
        /// </summary>
        public static void Execute(string line, TextWriter output) {
            // Trimming first means a blank or all-space line is ignored, and leading spaces cannot
            // produce an empty command.
            line = line.Trim();
            if (line.Length == 0) {
                return;
            }
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            try {
                switch (command) {
                    // Invariant culture makes "0.5" parse the same whatever the machine's locale
                    // is. A malformed number throws FormatException, which is reported below.
                    case "wait": Host.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "tap": Tap(Find(rest)); break;
                    case "swipe": Swipe(rest); break;
                    case "press": Press(rest, output); break;
                    // The key name is matched without regard to case, so "space" and "Space" both
                    // work. An unknown name throws ArgumentException and is reported as an error.
                    case "key": Host.PressKey(Enum.Parse<KeyCode>(rest, true)); Host.Frame(); break;
                    // Each character is sent on its own frame, so "type abc" takes three frames.
                    case "type": foreach (char c in rest) { Host.TypeText(c.ToString()); Host.Frame(); } break;
                    case "console": Opencoding.Console.DebugConsole.RunCommand(rest); Host.Frame(); break;
                    case "screen": Resolution(rest); break;
                    case "show": Show(output); break;
                    default: throw new ArgumentException("unknown command '" + command + "'");
                }
            } catch (ArgumentException e) {
                output.WriteLine("error: " + e.Message);
            } catch (FormatException e) {
                output.WriteLine("error: " + e.Message);
            }
        }

        // a player can only touch what is there: active objects only
        static GameObject Find(string name) {
            // GameObject.Find skips inactive objects, so a panel or button that the game has not
            // shown yet cannot be tapped or swiped.
            GameObject go = GameObject.Find(name);
            if (go == null) {
                throw new ArgumentException("no active object '" + name + "'");
            }
            return go;
        }

        /// <summary>
        /// Camera.main is the camera tagged "MainCamera", which Scene gives to the play camera.
        /// Objects seen through the menu camera are therefore still projected with the play camera.
        /// With no such camera the screen centre is used.
        /// </summary>
        static Vector3 ScreenPoint(GameObject go) {
            Camera cam = Camera.main;
            Vector3 p = cam != null ? cam.WorldToScreenPoint(go.transform.position) : new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            // The depth from WorldToScreenPoint is dropped, so only the pixel position is passed
            // on.
            p.z = 0f;
            return p;
        }

        // a finger on the object for a few frames, then lifted
        static void Tap(GameObject go) {
            Vector3 p = ScreenPoint(go);
            Host.SetMouse(p, true, true, false);
            Host.SendMouseDown(go);
            Host.Frame();
            // Three held frames sit between the press frame and the release frame, so a tap lasts
            // five frames in all.
            for (int i = 0; i < 3; i++) {
                Host.SetMouse(p, true, false, false);
                Host.Frame();
            }
            Host.SetMouse(p, false, false, true);
            Host.SendMouseUp(go);
            Host.Frame();
        }

        static void Swipe(string rest) {
            // The direction is the last word, so object names may contain spaces: "swipe cubi 12
            // left" gives the name "cubi 12" and the direction "left".
            int space = rest.LastIndexOf(' ');
            if (space < 0) {
                throw new ArgumentException("swipe NAME left|right|up|down");
            }
            Vector3 step;
            // The direction is checked before the object is looked up, so a bad direction is
            // reported even when the name is also wrong.
            switch (rest.Substring(space + 1)) {
                case "left": step = Vector3.left; break;
                case "right": step = Vector3.right; break;
                case "up": step = Vector3.up; break;
                case "down": step = Vector3.down; break;
                default: throw new ArgumentException("swipe NAME left|right|up|down");
            }
            Vector3 p = ScreenPoint(Find(rest.Substring(0, space).Trim()));
            Host.SetMouse(p, true, true, false);
            Host.Frame();
            for (int i = 1; i <= 3; i++) {
                // The finger moves a third of SwipePixels each frame: 20, 40, then 60 pixels from
                // the start point.
                Host.SetMouse(p + step * (SwipePixels * i / 3f), true, false, false);
                Host.Frame();
            }
            Host.SetMouse(p + step * SwipePixels, false, false, true);
            // After release, three further frames run before the command returns.
            Host.Frame();
            Host.Frame();
            Host.Frame();
        }

        // a UI button: the method is looked for on the object's behaviours, then on its button target's
        static void Press(string rest, TextWriter output) {
            // RemoveEmptyEntries collapses repeated spaces, so "Close  Settings" and "Close
            // Settings" give the same tokens.
            List<string> tokens = new List<string>(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            // Each prefix of the tokens is tried as an object name, shortest first, and the next
            // token is the method. For "press Close Settings SetActive false", k=1 looks for
            // "Close", and k=2 finds "Close Settings" with method "SetActive" and argument
            // "false". The last token is never taken as a name, because a method must follow it.
            for (int k = 1; k < tokens.Count; k++) {
                GameObject go = GameObject.Find(string.Join(" ", tokens.GetRange(0, k)));
                if (go == null) {
                    continue;
                }
                // All tokens after the method are rejoined as a single argument. The argument is
                // null when the method is the last token.
                string arg = k + 1 < tokens.Count ? string.Join(" ", tokens.GetRange(k + 1, tokens.Count - k - 1)) : null;
                // When this object has no matching method, the loop goes on to longer names rather
                // than failing.
                if (Call(go, tokens[k], arg)) {
                    Host.Frame();
                    return;
                }
            }
            throw new ArgumentException("nothing to press in '" + rest + "'");
        }

        static bool Call(GameObject go, string method, string arg) {
            // Targets are searched in order: the object's own behaviours, then the button target's
            // behaviours, then the target GameObject itself. With no ButtonTarget or a null
            // target, the owner is the object itself. The GameObject entry makes methods such as
            // SetActive reachable.
            List<object> targets = new List<object>();
            ButtonTarget button = go.GetComponent<ButtonTarget>();
            targets.AddRange(go.GetComponents<MonoBehaviour>());
            GameObject owner = button != null && button.target != null ? button.target : go;
            if (owner != go) targets.AddRange(owner.GetComponents<MonoBehaviour>());
            targets.Add(owner);
            foreach (object target in targets) {
                MethodInfo[] methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                // Methods with fewer parameters come first. "Close" with no argument therefore
                // tries a parameterless overload before one needing defaults.
                Array.Sort(methods, (a, b) => a.GetParameters().Length.CompareTo(b.GetParameters().Length));
                foreach (MethodInfo m in methods) {
                    object[] args;
                    if (m.Name == method && Arguments(m.GetParameters(), arg, out args)) {
                        object result;
                        try {
                            // A static method is invoked without an instance.
                            result = m.Invoke(m.IsStatic ? null : target, args);
                        } catch (TargetInvocationException e) {
                            // An exception thrown inside the called method is logged and still
                            // counts as a press. Press then stops instead of trying another name.
                            Debug.LogException(e.InnerException);
                            return true;
                        }
                        // Only a MonoBehaviour can run a returned IEnumerator. A coroutine
                        // returned by the GameObject entry is not started.
                        if (result is IEnumerator routine && target is MonoBehaviour behaviour) {
                            behaviour.StartCoroutine(routine);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only the first parameter can take the typed argument; every other parameter must have a
        /// default value. Take M(int a, bool b = true) with arg "3": it gives [3, true]. M(int a)
        /// with a null arg fails because a has no default. M() with arg "3" fails the final check,
        /// so an argument is never silently dropped.
        /// </summary>
        static bool Arguments(ParameterInfo[] parameters, string arg, out object[] args) {
            args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++) {
                if (i == 0 && arg != null) {
                    if (!Convert(arg, parameters[0].ParameterType, out args[0])) {
                        return false;
                    }
                } else if (parameters[i].HasDefaultValue) {
                    args[i] = parameters[i].DefaultValue;
                } else {
                    return false;
                }
            }
            return arg == null || parameters.Length > 0;
        }

        /// <summary>
        /// Only string, int, float, bool and enum parameters are supported; any other type leaves
        /// the value null. Numbers use invariant culture and enums ignore case. The null test works
        /// because a parsed false or 0 is boxed and so is not null.
        /// </summary>
        static bool Convert(string s, Type type, out object value) {
            CultureInfo inv = CultureInfo.InvariantCulture;
            value = null;
            if (type == typeof(string)) {
                value = s;
            } else if (type == typeof(int) && int.TryParse(s, NumberStyles.Integer, inv, out int i)) {
                value = i;
            } else if (type == typeof(float) && float.TryParse(s, NumberStyles.Float, inv, out float f)) {
                value = f;
            } else if (type == typeof(bool) && bool.TryParse(s, out bool b)) {
                value = b;
            } else if (type.IsEnum && Enum.TryParse(type, s, true, out object e)) {
                value = e;
            }
            return value != null;
        }

        static void Resolution(string rest) {
            // Exactly two numbers are needed, for example "screen 1080 1920". The resolution is
            // set windowed, not full screen.
            string[] size = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (size.Length != 2) {
                throw new ArgumentException("screen W H");
            }
            Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), false);
        }

        // what is on the screen: each active text with its object's name, the labels drawn in OnGUI, and the wall
        static void Show(TextWriter output) {
            // FindObjectsOfType returns only active objects, so hidden panels are not listed.
            foreach (Text t in Object.FindObjectsOfType<Text>()) Line(output, t.gameObject.name, t.text);
            foreach (TextMesh t in Object.FindObjectsOfType<TextMesh>()) Line(output, t.gameObject.name, t.text);
            foreach (SpriteFont t in Object.FindObjectsOfType<SpriteFont>()) Line(output, t.gameObject.name, t.text);
            foreach (string label in GUILayout.Labels) Line(output, "label", label);
            Wall(output);
        }

        // the wall as checkGrid reads it: the cube in each grid cell and the colour it faces, top row first
        static void Wall(TextWriter output) {
            // cubiInfo is a non-public instance field of mainScript, so it is read by reflection.
            FieldInfo cubes = typeof(mainScript).GetField("cubiInfo", BindingFlags.NonPublic | BindingFlags.Instance);
            // Nothing is printed for the wall while no game is in progress or no mainScript
            // instance exists.
            Array info = mainScript.instance == null || !mainScript.instance.gameInProgress ? null : (Array)cubes.GetValue(mainScript.instance);
            if (info == null) {
                return;
            }
            // The first index is the row and the second the column. Scene.Playfield sets
            // horizontal to row + 1 and builds row 0 at the top, so wall row 1 is the top row.
            string[,] wall = new string[5, 5];
            foreach (gridScript cell in Object.FindObjectsOfType<gridScript>()) {
                // A negative cubiLoaded means the cell holds no cube and prints as "-". Otherwise
                // it indexes the cubiInfo array.
                object cube = cell.cubiLoaded < 0 ? null : info.GetValue(cell.cubiLoaded);
                // Each entry is the cube object's name followed by its facing colour, the int
                // field cast to a GameEnums.CubeColor name. A cell with no gridScript stays null
                // and prints empty.
                wall[cell.horizontal - 1, cell.vertical - 1] = cube == null ? "-" : ((GameObject)Field(cube, "cubiGo")).name + " " + (GameEnums.CubeColor)(int)Field(cube, "colorFacing");
            }
            for (int row = 0; row < 5; row++) {
                string[] cells = new string[5];
                for (int column = 0; column < 5; column++) cells[column] = wall[row, column];
                output.WriteLine("wall row " + (row + 1) + ": " + string.Join(", ", cells));
            }
        }

        static object Field(object target, string name) {
            // Reads a public instance field by its exact name.
            return target.GetType().GetField(name).GetValue(target);
        }

        static void Line(TextWriter output, string name, string text) {
            // Null or empty texts are skipped. Newlines are written as "\n" so each text stays on
            // one output line.
            if (!string.IsNullOrEmpty(text)) {
                output.WriteLine(name + ": " + text.Replace("\n", "\\n"));
            }
        }
    }
}
