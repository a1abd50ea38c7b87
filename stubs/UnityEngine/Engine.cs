// Part of the stand-in for the Unity engine: the player loop (life cycle, coroutines, invokes, destroys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal Coroutine parent;
        internal bool done;
        internal Wait wait;
        internal double until;
        internal int frame;
        internal object waitOn;
        internal Coroutine() { }
    }

    internal enum Wait { Frame, Time, EndOfFrame, Routine, Web }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    internal static class Engine
    {
        internal sealed class InvokeEntry { public MonoBehaviour owner; public string method; public double due; public float rate; }

        internal static readonly List<GameObject> objects = new();
        internal static readonly List<MonoBehaviour> behaviours = new();
        internal static readonly List<Component> tickers = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<InvokeEntry> invokes = new();
        static readonly List<(Object obj, double due)> pendingDestroy = new();

        internal static bool deferWake, inFrame, endPhase;
        internal static double time, unscaledTime;
        internal static int frameCount, frameStarts;

        // ---- registration and life cycle ----

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            foreach (var c in go.components) Track(c);
            foreach (var ch in go.transform.children) Register(ch.gameObject);
        }
        static void Track(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c.Ticks) tickers.Add(c);
        }

        internal static void Added(Component c)
        {
            if (c.gameObject.isAsset || c.gameObject.destroyed) return;
            Track(c);
            if (c is MonoBehaviour mb && !deferWake && c.gameObject.activeInHierarchy) WakeOne(mb);
        }

        internal static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
            foreach (var c in go.components)
            {
                tickers.Remove(c);
                if (c is MonoBehaviour mb) { behaviours.Remove(mb); StopCoroutines(mb, _ => true); invokes.RemoveAll(i => i.owner == mb); }
            }
            foreach (var ch in go.transform.children) MakeAsset(ch.gameObject);
        }

        static void WakeOne(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabledRaw && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.live = true; Call(mb, "OnEnable"); }
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed && go.activeInHierarchy) WakeOne(mb);
            foreach (var ch in go.transform.children.ToArray())
                if (ch.gameObject.activeSelf) Activate(ch.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
                StopCoroutines(mb, _ => true);
            }
            foreach (var ch in go.transform.children.ToArray())
                if (ch.gameObject.activeSelf) Deactivate(ch.gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.awoken || deferWake || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabledRaw && !mb.live) { mb.live = true; Call(mb, "OnEnable"); }
            else if (!mb.enabledRaw && mb.live) { mb.live = false; Call(mb, "OnDisable"); }
        }

        // Scene load: Awake of every active behaviour, then OnEnable.
        internal static void WakeAll()
        {
            var list = behaviours.Where(b => !b.awoken && b.gameObject.activeInHierarchy).ToList();
            foreach (var mb in list)
                if (!mb.destroyed && !mb.awoken && mb.gameObject.activeInHierarchy) { mb.awoken = true; Call(mb, "Awake"); }
            foreach (var mb in list)
                if (!mb.destroyed && mb.enabledRaw && !mb.live && mb.gameObject.activeInHierarchy) { mb.live = true; Call(mb, "OnEnable"); }
        }

        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroy.Add((obj, time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = go.GetComponentsInChildren<Component>(true);
                foreach (var mb in all.OfType<MonoBehaviour>()) if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
                foreach (var mb in all.OfType<MonoBehaviour>()) if (mb.awoken) Call(mb, "OnDestroy");
                go.transform.SetParentRaw(null);
                Kill(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                Unlink(c);
                c.gameObject?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (var ch in go.transform.children.ToArray()) Kill(ch.gameObject);
            foreach (var c in go.components) Unlink(c);
            objects.Remove(go);
            go.destroyed = true;
        }

        static void Unlink(Component c)
        {
            c.destroyed = true;
            tickers.Remove(c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                StopCoroutines(mb, _ => true);
                invokes.RemoveAll(i => i.owner == mb);
            }
        }

        internal static void Reset()
        {
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); tickers.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
            time = unscaledTime = 0; frameCount = 0; deferWake = inFrame = endPhase = false;
        }

        // ---- reflection ----

        sealed class TypeMethods { public readonly Dictionary<string, MethodInfo[]> byName = new(); }
        static readonly Dictionary<Type, TypeMethods> typeCache = new();

        static MethodInfo[] Methods(Type t, string name)
        {
            if (!typeCache.TryGetValue(t, out var tm))
            {
                tm = new TypeMethods();
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var seen = new List<MethodInfo>();
                for (var ty = t; ty != null && ty != typeof(MonoBehaviour); ty = ty.BaseType)
                    seen.AddRange(ty.GetMethods(flags).Where(m => !m.IsGenericMethodDefinition));
                foreach (var g in seen.GroupBy(m => m.Name)) tm.byName[g.Key] = g.ToArray();
                typeCache[t] = tm;
            }
            return tm.byName.TryGetValue(name, out var ms) ? ms : Array.Empty<MethodInfo>();
        }

        // The most derived method of that name taking one argument when one is given, none otherwise;
        // a method whose parameters are all optional also takes none.
        static readonly Dictionary<(Type, string, bool), MethodInfo> found = new();
        internal static MethodInfo FindMethod(Type t, string name, bool withArg)
        {
            if (found.TryGetValue((t, name, withArg), out var hit)) return hit;
            var ms = Methods(t, name);
            int want = withArg ? 1 : 0;
            return found[(t, name, withArg)] = ms.FirstOrDefault(m => m.GetParameters().Length == want)
                ?? ms.FirstOrDefault(m => m.GetParameters().Skip(want).All(p => p.IsOptional) && m.GetParameters().Length >= want)
                ?? (withArg ? null : ms.FirstOrDefault(m => m.GetParameters().Length == 1));
        }

        internal static object Invoke(MonoBehaviour mb, MethodInfo m, object arg)
        {
            var ps = m.GetParameters();
            var args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                args[i] = i == 0 && (arg != null || !ps[i].IsOptional) ? Convert(arg, ps[i].ParameterType) : ps[i].IsOptional ? ps[i].DefaultValue : null;
            return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        static object Convert(object v, Type t)
        {
            if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(v)) return v;
            if (t.IsEnum) return v is string s ? Enum.Parse(t, s, true) : Enum.ToObject(t, v);
            if (v is IConvertible && (t.IsPrimitive || t == typeof(string) || t == typeof(decimal)))
                return System.Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
            return v;
        }

        static void Call(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name, arg != null);
            if (m == null || (arg == null && m.GetParameters().Length > 0)) return;
            RunCallback(mb, m, arg);
        }

        static void RunCallback(MonoBehaviour mb, MethodInfo m, object arg)
        {
            try
            {
                if (Invoke(mb, m, arg) is IEnumerator e) StartCoroutine(mb, e, null);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static bool CallByName(MonoBehaviour mb, string name, object arg, bool runCoroutine)
        {
            var m = FindMethod(mb.GetType(), name, arg != null);
            if (m == null) return false;
            try
            {
                var r = Invoke(mb, m, arg);
                if (runCoroutine && r is IEnumerator e) StartCoroutine(mb, e, null);
            }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        internal static void SendMouse(GameObject go, string name)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray()) Call(mb, name);
        }

        internal static void SendTrigger(Collider self, Collider other)
        {
            foreach (var mb in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                if (mb.awoken && !mb.destroyed) Call(mb, "OnTriggerStay", other);
        }

        internal static void SendAll(string name, object arg = null)
        {
            foreach (var mb in behaviours.ToArray()) if (mb.live) Call(mb, name, arg);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name, Coroutine parent = null)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = name, parent = parent };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static int FrameMark => inFrame ? frameCount : frameCount - 1;

        static void Step(Coroutine co)
        {
            if (co.done) return;
            object cur;
            try
            {
                if (!co.routine.MoveNext()) { Finish(co); return; }
                cur = co.routine.Current;
            }
            catch (Exception e) { Debug.LogException(e); Finish(co); return; }
            if (co.done) return;
            co.frame = FrameMark;
            co.waitOn = null;
            switch (cur)
            {
                case WaitForSeconds w: co.wait = Wait.Time; co.until = time + w.seconds; break;
                case WaitForEndOfFrame: co.wait = Wait.EndOfFrame; co.frame = endPhase ? frameCount + 1 : frameCount; break;
                case Coroutine c when !c.done: co.wait = Wait.Routine; co.waitOn = c; break;
                case WWW www: co.wait = Wait.Web; co.waitOn = www; break;
                case IEnumerator e:
                    var child = StartCoroutine(co.owner, e, null, co);
                    if (child != null && !child.done) { co.wait = Wait.Routine; co.waitOn = child; }
                    else co.wait = Wait.Frame;
                    break;
                default: co.wait = Wait.Frame; break;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            foreach (var w in coroutines.ToArray())
                if (w.wait == Wait.Routine && w.waitOn == co) Step(w);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.ToArray())
                if (co.owner == owner && !co.done && which(co)) Stop(co);
        }

        static void Stop(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            foreach (var w in coroutines.ToArray())
            {
                if (w.parent == co) Stop(w);
                else if (w.wait == Wait.Routine && w.waitOn == co) { w.wait = Wait.Frame; w.frame = FrameMark; }
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                bool due = co.wait switch
                {
                    Wait.Frame => frameCount > co.frame,
                    Wait.Time => frameCount > co.frame && time >= co.until - 1e-9,
                    Wait.Web => ((WWW)co.waitOn).isDone,
                    _ => false
                };
                if (due) Step(co);
            }
        }

        // ---- invokes ----

        internal static void AddInvoke(MonoBehaviour mb, string name, float delay, float rate)
        {
            invokes.Add(new InvokeEntry { owner = mb, method = name, due = time + delay, rate = rate });
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.OrderBy(i => i.due).ToArray())
            {
                if (!invokes.Contains(inv) || time < inv.due - 1e-9) continue;
                if (inv.rate > 0) inv.due += inv.rate; else invokes.Remove(inv);
                if (!inv.owner.destroyed && !CallByName(inv.owner, inv.method, null, false))
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }

        // ---- the frame ----

        static void ForLive(string name)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.live && mb.started && !mb.destroyed) Call(mb, name);
        }

        internal static void Frame()
        {
            inFrame = true;
            frameStarts++;
            Input.BeginFrame();
            foreach (var mb in behaviours.ToArray())
                if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
            // FixedUpdate runs exactly once per frame here, and physics steps by the frame's
            // deltaTime, whereas Unity runs both zero or more times per frame at the fixed
            // timestep.
            ForLive("FixedUpdate");
            Physics.Step(Time.deltaTime);
            ForLive("Update");
            RunInvokes();
            RunCoroutines();
            foreach (var c in tickers.ToArray()) if (!c.destroyed && c.gameObject.activeInHierarchy) c.Tick(Time.deltaTime);
            ForLive("LateUpdate");
            GUILayout.labels.Clear();
            // OnGUI is called once per frame here, unlike Unity, which calls it several times per
            // frame, once for each GUI event such as layout and repaint.
            ForLive("OnGUI");
            endPhase = true;
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.wait == Wait.EndOfFrame && frameCount >= co.frame) Step(co);
            endPhase = false;
            foreach (var d in pendingDestroy.ToArray())
                if (d.due <= time + 1e-9) { pendingDestroy.Remove(d); DestroyNow(d.obj); }
            time += Host.FrameTime * Time.timeScale;
            unscaledTime += Host.FrameTime;
            frameCount++;
            Input.EndFrame();
            inFrame = false;
        }
    }
}
