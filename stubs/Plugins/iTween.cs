// Stand-in for iTween (the tweening plugin): each tween is an iTween component on the tweened object, advanced by
// its Update over game time and ended exactly on its target; callbacks go out through SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, spring, easeOutBounce, easeInOutCubic, easeOutExpo }
    /// <summary>
    /// No loop value here: iTween's LoopType also has loop, which restarts a tween from its
    /// beginning, so only ping-pong can repeat in this stub.
    /// </summary>
    public enum LoopType { none, pingPong }

    enum Kind { Move, Rotate, Scale, Punch, Value }
    enum Op { To, From, By, Add }

    Kind kind;
    Op op;
    Dictionary<string, object> args;
    float time = 1f, delay, clock, prevE;
    EaseType ease = EaseType.easeOutExpo;
    LoopType loop;
    bool started, done, world, overlapped;
    bool[] axes = { true, true, true };
    Vector3 given, from, to;
    Quaternion qFrom, qTo;
    float vFrom, vTo;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        // An odd trailing argument is dropped without a word, while iTween's Hash logs an error
        // and returns null for an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, Op.To); }
    public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, Op.From); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, Op.By); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, Op.To); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, Op.By); }
    public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, Op.Add); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, Op.To); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.Punch, Op.By); }
    public static void PunchScale(GameObject target, Vector3 amount, float time) { PunchScale(target, Hash("amount", amount, "time", time)); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value, Op.To); }

    public static int Count(GameObject target)
    {
        int n = 0;
        foreach (iTween t in target.GetComponents<iTween>()) if (!t.done) n++;
        return n;
    }

    public static void Stop(GameObject target) { Stop(target, false); }

    public static void Stop(GameObject target, bool includeChildren)
    {
        foreach (iTween t in target.GetComponents<iTween>()) t.End();
        if (includeChildren)
            foreach (Transform child in target.transform) Stop(child.gameObject, true);
    }

    static void Launch(GameObject target, Hashtable h, Kind kind, Op op)
    {
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.op = op;
        t.args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        // Only the keys that Setup, Begin and Send read have any effect; other keys iTween knows,
        // such as onstart, islocal or orienttopath, are stored but ignored.
        foreach (DictionaryEntry e in h) t.args[e.Key.ToString()] = e.Value;
        t.Setup();
    }

    static float Num(object o) { return Convert.ToSingle(o, CultureInfo.InvariantCulture); }

    float Arg(string key, float fallback)
    {
        object o;
        return args.TryGetValue(key, out o) && o != null ? Num(o) : fallback;
    }

    void Setup()
    {
        time = Arg("time", 1f);
        delay = Arg("delay", 0f);
        object o;
        if (args.TryGetValue("easetype", out o) && o != null)
        {
            // This enum holds only a few of iTween's ease names, and any other name falls back to
            // easeOutExpo with a warning.
            if (o is EaseType) ease = (EaseType)o;
            else if (!Enum.TryParse(o.ToString(), true, out ease)) { Debug.LogWarning("iTween: unknown easetype " + o); ease = EaseType.easeOutExpo; }
        }
        if (args.TryGetValue("looptype", out o) && o != null)
        {
            if (o is LoopType) loop = (LoopType)o;
            else Enum.TryParse(o.ToString(), true, out loop);
        }
        args.TryGetValue("space", out o);
        world = o != null && string.Equals(o.ToString(), "world", StringComparison.OrdinalIgnoreCase);

        if (kind == Kind.Value)
        {
            // Only numbers work here: Convert.ToSingle throws for the Vector2, Vector3, Color or
            // Rect values that iTween's ValueTo also accepts.
            vFrom = Arg("from", 0f);
            vTo = Arg("to", 0f);
            return;
        }
        string vectorKey = kind == Kind.Move ? "position" : kind == Kind.Rotate ? "rotation" : kind == Kind.Scale ? "scale" : "amount";
        if (args.TryGetValue(vectorKey, out o) && o is Vector3) given = (Vector3)o;
        else
        {
            string[] names = { "x", "y", "z" };
            for (int i = 0; i < 3; i++)
            {
                axes[i] = args.ContainsKey(names[i]);
                given[i] = Arg(names[i], 0f);
            }
        }
        if (kind == Kind.Move && op == Op.From)
        {
            // The object jumps to the given place at once and comes back to where it is.
            to = transform.position;
            from = Mix(to, given);
            transform.position = from;
        }
    }

    Vector3 Mix(Vector3 current, Vector3 target)
    {
        for (int i = 0; i < 3; i++) if (axes[i]) current[i] = target[i];
        return current;
    }

    void Begin()
    {
        started = true;
        Transform tr = transform;
        switch (kind)
        {
            case Kind.Move:
                if (op == Op.To) { from = tr.position; to = Mix(from, given); }
                else if (op == Op.By) { from = tr.position; to = from + (world ? given : tr.rotation * given); }
                break;
            case Kind.Rotate:
                qFrom = tr.rotation;
                if (op == Op.To) qTo = Quaternion.Euler(Mix(tr.eulerAngles, given));
                else if (op == Op.By) given *= 360f;
                break;
            case Kind.Scale:
                from = tr.localScale;
                to = Mix(from, given);
                break;
            case Kind.Punch:
                from = tr.localScale;
                break;
        }
        if (args.ContainsKey("speed") && (kind == Kind.Move || kind == Kind.Scale))
            time = Vector3.Distance(from, to) / Math.Max(1e-5f, Arg("speed", 1f));
        // A tween that sets a property outright takes over from running ones on the same object.
        if (kind != Kind.Value && op != Op.By && op != Op.Add)
            foreach (iTween t in GetComponents<iTween>())
                if (t != this && t.started && !t.done && t.kind == kind && t.Overlaps(axes)) t.End();
    }

    bool Overlaps(bool[] other)
    {
        if (kind != Kind.Move && kind != Kind.Scale) return true;
        for (int i = 0; i < 3; i++) if (axes[i] && other[i]) return true;
        return false;
    }

    void Update()
    {
        if (done) return;
        clock += Time.deltaTime;
        if (clock < delay) return;
        if (!started)
        {
            Begin();
            if (done) return;
        }
        float p = time <= 0f ? 1f : (clock - delay) / time;
        bool finished = false;
        if (loop == LoopType.none) { if (p >= 1f) { p = 1f; finished = true; } }
        else { float c = p % 2f; p = c > 1f ? 2f - c : c; }
        Apply(p, finished);
        if (finished && !done)
        {
            done = true;
            Send("oncomplete", Param("oncompleteparams"));
            Destroy(this);
        }
    }

    object Param(string key)
    {
        object o;
        args.TryGetValue(key, out o);
        return o;
    }

    void Apply(float p, bool finished)
    {
        float e = finished ? 1f : Ease(ease, p);
        Transform tr = transform;
        switch (kind)
        {
            case Kind.Move:
                if (op == Op.By) tr.position = Additive(tr.position, e);
                else tr.position = Mix(tr.position, from + (to - from) * e);
                break;
            case Kind.Scale:
                tr.localScale = Mix(tr.localScale, from + (to - from) * e);
                break;
            case Kind.Punch:
                tr.localScale = from + given * (finished ? 0f : Punch(p));
                break;
            case Kind.Rotate:
                if (op == Op.To) tr.rotation = finished ? Snap(qTo) : Slerp(qFrom, qTo, e);
                else RotateAdditive(tr, e, finished);
                break;
        }
        prevE = e;
        Send("onupdate", kind == Kind.Value ? vFrom + (vTo - vFrom) * e : null);
    }

    // MoveBy: from the start when alone on the object, step by step when other tweens move it too.
    Vector3 Additive(Vector3 current, float e)
    {
        if (!overlapped) overlapped = OthersRunning();
        return overlapped ? current + (to - from) * (e - prevE) : from + (to - from) * e;
    }

    // RotateBy/RotateAdd: start composed with the turn so far, so that a whole turn of 90° steps lands exactly.
    void RotateAdditive(Transform tr, float e, bool finished)
    {
        if (!overlapped) overlapped = OthersRunning();
        if (overlapped)
        {
            Quaternion step = Quaternion.Euler(given * (e - prevE));
            tr.rotation = world ? step * tr.rotation : tr.rotation * step;
            return;
        }
        Quaternion turn = Quaternion.Euler(given * e);
        Quaternion r = world ? turn * qFrom : qFrom * turn;
        tr.rotation = finished ? Snap(r) : r;
    }

    bool OthersRunning()
    {
        foreach (iTween t in GetComponents<iTween>())
            if (t != this && t.started && !t.done && t.kind == kind) return true;
        return false;
    }

    // A rotation made of 90° steps has components 0, ±1/2, ±√2/2 or ±1: remove the float error they picked up.
    static Quaternion Snap(Quaternion q)
    {
        float[] c = { q.x, q.y, q.z, q.w };
        float[] exact = { 0f, 0.5f, 0.70710678f, 1f };
        for (int i = 0; i < 4; i++)
        {
            bool hit = false;
            foreach (float v in exact)
                if (Math.Abs(Math.Abs(c[i]) - v) < 1e-4f) { c[i] = Math.Sign(c[i]) * v; hit = true; break; }
            if (!hit) return q;
        }
        return new Quaternion(c[0], c[1], c[2], c[3]);
    }

    static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        float s = 1f;
        if (dot < 0f) { dot = -dot; s = -1f; }
        float wa, wb;
        if (dot > 0.9995f) { wa = 1f - t; wb = t; }
        else
        {
            double th = Math.Acos(dot), sin = Math.Sin(th);
            wa = (float)(Math.Sin((1 - t) * th) / sin);
            wb = (float)(Math.Sin(t * th) / sin);
        }
        wb *= s;
        float x = wa * a.x + wb * b.x, y = wa * a.y + wb * b.y, z = wa * a.z + wb * b.z, w = wa * a.w + wb * b.w;
        float n = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
        return new Quaternion(x / n, y / n, z / n, w / n);
    }

    static float Punch(float p)
    {
        return (float)(Math.Sin(p * Math.PI * 6) * (1 - p) * (1 - p));
    }

    static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.linear: return t;
            case EaseType.spring: return 1f - (float)(Math.Pow(1 - t, 3) * Math.Cos(t * Math.PI * 2.5));
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(2 - 2 * t, 3) / 2f;
            case EaseType.easeOutBounce:
                const float k = 7.5625f, d = 2.75f;
                if (t < 1f / d) return k * t * t;
                if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
                if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
                t -= 2.625f / d;
                return k * t * t + 0.984375f;
            default: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
        }
    }

    void Send(string key, object param)
    {
        string method = Param(key) as string;
        if (string.IsNullOrEmpty(method)) return;
        GameObject target = Param(key + "target") as GameObject;
        if (ReferenceEquals(target, null)) target = gameObject;
        if (target == null) return;
        // Callbacks go out without SendMessageOptions.DontRequireReceiver, which iTween passes
        // when it sends its callbacks.
        if (param != null) target.SendMessage(method, param);
        else target.SendMessage(method);
    }

    void End()
    {
        if (done) return;
        done = true;
        Destroy(this);
    }

    void OnDisable()
    {
        End();
    }
}
