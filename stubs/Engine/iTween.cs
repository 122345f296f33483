// Stand-in for the iTween tweening library (global namespace): ScaleTo, MoveAdd and RotateTo
// animate a GameObject's transform over "time" seconds (default 1), one step per frame in the
// frame loop's tween phase. Hash keys are case-insensitive. A new tween of the same kind on the
// same object replaces the running one; a tween pauses while its object is inactive and ends when
// it is destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class iTween
{
    public enum EaseType { linear, easeOutBack }

    enum Kind { Scale, MoveAdd, Rotate }

    sealed class Tween
    {
        public GameObject target;
        public Kind kind;
        public Vector3 from, to;
        public float time, elapsed, lastEased;
        public Func<float, float> ease;
    }

    static readonly List<Tween> tweens = new List<Tween>();

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    /// <summary>Key "scale" (Vector3): the target localScale.</summary>
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Vector3 from = target.transform.localScale;
        Start(target, Kind.Scale, args, from, Arg(args, "scale") is Vector3 s ? s : from);
    }

    /// <summary>Keys "x", "y", "z" (or "amount", a Vector3): added to localPosition.</summary>
    public static void MoveAdd(GameObject target, Hashtable args)
    {
        Vector3 amount = Arg(args, "amount") is Vector3 a ? a : new Vector3(Num(args, "x", 0), Num(args, "y", 0), Num(args, "z", 0));
        Start(target, Kind.MoveAdd, args, Vector3.zero, amount);
    }

    /// <summary>Keys "x", "y", "z": target eulerAngles, turning the short way round.</summary>
    public static void RotateTo(GameObject target, Hashtable args)
    {
        Vector3 from = target.transform.eulerAngles;
        Vector3 to = new Vector3(Num(args, "x", from.x), Num(args, "y", from.y), Num(args, "z", from.z));
        Start(target, Kind.Rotate, args, from, from + new Vector3(Turn(from.x, to.x), Turn(from.y, to.y), Turn(from.z, to.z)));
    }

    static float Turn(float from, float to)
    {
        float d = (to - from) % 360f;
        if (d > 180f) d -= 360f;
        if (d < -180f) d += 360f;
        return d;
    }

    static object Arg(Hashtable args, string key)
    {
        foreach (DictionaryEntry e in args)
            if (string.Equals(e.Key as string, key, StringComparison.OrdinalIgnoreCase)) return e.Value;
        return null;
    }

    static float Num(Hashtable args, string key, float fallback)
    {
        object v = Arg(args, key);
        return v == null ? fallback : Convert.ToSingle(v);
    }

    static void Start(GameObject target, Kind kind, Hashtable args, Vector3 from, Vector3 to)
    {
        Func<float, float> ease;
        switch (Arg(args, "easetype"))
        {
            case EaseType.linear: ease = t => t; break;
            case EaseType.easeOutBack: ease = t => { const float s = 1.70158f; t -= 1; return t * t * ((s + 1) * t + s) + 1; }; break;
            default: ease = t => t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t); break; // iTween's default, easeOutExpo
        }
        tweens.RemoveAll(tw => ReferenceEquals(tw.target, target) && tw.kind == kind);
        tweens.Add(new Tween { target = target, kind = kind, from = from, to = to, time = Num(args, "time", 1f), ease = ease });
    }

    internal static void Tick(float dt)
    {
        foreach (Tween tw in tweens.ToArray())
        {
            if (tw.target.destroyed) { tweens.Remove(tw); continue; }
            if (!tw.target.activeInHierarchy) continue;
            tw.elapsed += dt;
            float p = tw.time <= 0 ? 1 : Math.Min(1f, tw.elapsed / tw.time);
            float e = p >= 1 ? 1 : tw.ease(p);
            Transform t = tw.target.transform;
            switch (tw.kind)
            {
                case Kind.Scale: t.localScale = tw.from + (tw.to - tw.from) * e; break;
                case Kind.Rotate: t.eulerAngles = tw.from + (tw.to - tw.from) * e; break;
                case Kind.MoveAdd: t.localPosition += tw.to * (e - tw.lastEased); tw.lastEased = e; break;
            }
            if (p >= 1) tweens.Remove(tw);
        }
    }

    internal static void Clear() { tweens.Clear(); }
}
