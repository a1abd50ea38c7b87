// Stand-in for the Touch Console plugin (Opencoding.Console, Opencoding.CommandHandlerSystem): keeps the log,
// runs the registered [CommandHandler] static methods from a typed line "Name args" (DebugConsole.RunCommand),
// and "emails" the log by writing it to a file in the CUBIQ_DATA folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Opencoding.CommandHandlerSystem
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandHandlerAttribute : Attribute
    {
        public string Description { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class AutocompleteAttribute : Attribute
    {
        public AutocompleteAttribute(Type type, string methodName) { }
    }
}

namespace Opencoding.Console
{
    using Opencoding.CommandHandlerSystem;

    // Reached from the game as CommandHandlerSystem.CommandHandlers (the game imports Opencoding.Console).
    public static class CommandHandlerSystem
    {
        public static class CommandHandlers
        {
            internal static readonly Dictionary<string, MethodInfo> Commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

            public static void RegisterCommandHandlers(Type type)
            {
                DebugConsole.Hook();
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.GetCustomAttribute<CommandHandlerAttribute>() != null) Commands[m.Name] = m;
            }
        }
    }

    public class DebugConsole
    {
        static readonly List<string> lines = new List<string>();
        static readonly DebugConsole instance = new DebugConsole();

        public static DebugConsole Instance { get { Hook(); return instance; } }
        public static bool IsVisible { get; set; }
        public static IList<string> Lines { get { return lines.AsReadOnly(); } }

        internal static void Hook()
        {
            Application.logMessageReceived -= OnLog;
            Application.logMessageReceived += OnLog;
        }

        static void OnLog(string message, string stackTrace, LogType type)
        {
            lines.Add(type == LogType.Log ? message : type + ": " + message);
        }

        // Runs one typed console line: a registered command's name, then its arguments.
        public static void RunCommand(string line)
        {
            Hook();
            line = (line ?? "").Trim();
            if (line.Length == 0) return;
            Debug.Log("> " + line);
            int space = line.IndexOf(' ');
            string name = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            MethodInfo method;
            if (!CommandHandlerSystem.CommandHandlers.Commands.TryGetValue(name, out method))
            {
                Debug.LogError("Unknown command: " + name);
                return;
            }
            ParameterInfo[] ps = method.GetParameters();
            List<string> words = ps.Length == 1 && ps[0].ParameterType == typeof(string) ? new List<string> { Unquote(rest) } : Split(rest);
            if (ps.Length == 1 && ps[0].ParameterType == typeof(string) && rest.Length == 0) words.Clear();
            if (words.Count != ps.Length)
            {
                Debug.LogError("Command " + method.Name + " takes " + ps.Length + " argument(s), got " + words.Count);
                return;
            }
            var args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                try
                {
                    Type t = ps[i].ParameterType;
                    args[i] = t.IsEnum ? Enum.Parse(t, words[i], true) : Convert.ChangeType(words[i], t, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    Debug.LogError("Command " + method.Name + ": bad value '" + words[i] + "' for " + ps[i].Name + " (" + ps[i].ParameterType.Name + ")");
                    return;
                }
            }
            try { method.Invoke(null, args); }
            catch (TargetInvocationException e) { Debug.LogError("Command " + method.Name + " failed: " + e.InnerException); }
        }

        static string Unquote(string s)
        {
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        static List<string> Split(string s)
        {
            var words = new List<string>();
            var cur = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in s)
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (c == ' ' && !quoted) { if (any) words.Add(cur.ToString()); cur.Clear(); any = false; }
                else { cur.Append(c); any = true; }
            }
            if (any) words.Add(cur.ToString());
            return words;
        }

        // No mail on this machine: the log goes to a file in the save folder.
        public void EmailLog()
        {
            string path = Path.Combine(Application.persistentDataPath, "console_log.txt");
            File.WriteAllLines(path, lines);
            Debug.Log("Console log written to " + path + " (no mail on this machine)");
        }
    }
}
