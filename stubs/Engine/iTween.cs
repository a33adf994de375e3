// Stand-in for the iTween plug-in: a tween is a component on its object that moves the value over "time" (after "delay") of scaled time, then sends "oncomplete" to "oncompletetarget".
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack,
        easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
    }

    enum Kind { Move, Scale, Rotate, Fade, Shake }

    Kind kind;
    Hashtable args;
    float time = 1f, delay, elapsed;
    bool begun, islocal;
    Vector3 from, to;
    float fromA, toA;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2) h[(string)args[i]] = args[i + 1];
        return h;
    }

    static Hashtable H(Hashtable a) { return new Hashtable(a, StringComparer.OrdinalIgnoreCase); }

    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, H(args), false); }
    public static void MoveFrom(GameObject target, Vector3 position, float time) { MoveFrom(target, Hash("position", position, "time", time)); }
    public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, Kind.Move, H(args), true); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, H(args), false); }
    public static void ScaleFrom(GameObject target, Vector3 scale, float time) { ScaleFrom(target, Hash("scale", scale, "time", time)); }
    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, Kind.Scale, H(args), true); }
    public static void RotateAdd(GameObject target, Vector3 amount, float time) { Launch(target, Kind.Rotate, Hash("amount", amount, "time", time), false); }
    public static void FadeTo(GameObject target, float alpha, float time) { FadeTo(target, Hash("alpha", alpha, "time", time)); }
    public static void FadeTo(GameObject target, Hashtable args) { Launch(target, Kind.Fade, H(args), false); }
    public static void FadeFrom(GameObject target, float alpha, float time) { FadeFrom(target, Hash("alpha", alpha, "time", time)); }
    public static void FadeFrom(GameObject target, Hashtable args) { Launch(target, Kind.Fade, H(args), true); }
    public static void ShakePosition(GameObject target, Vector3 amount, float time) { Launch(target, Kind.Shake, Hash("amount", amount, "time", time), false); }


    static float F(object o, float d) { return o == null ? d : Convert.ToSingle(o); }

    static void Launch(GameObject target, Kind kind, Hashtable args, bool from)
    {
        if (target == null) return;
        var tw = target.AddComponent<iTween>();
        tw.kind = kind; tw.args = args;
        // Only "time" sets the length. A "speed" argument is ignored here, whereas iTween works
        // out the time from speed and distance when speed is given.
        tw.time = F(args["time"], 1f);
        tw.delay = F(args["delay"], 0f);
        tw.islocal = args["islocal"] is bool b && b;
        tw.Setup(from);
        if (tw.delay <= 0f) tw.Begin();
    }

    Vector3 Pos { get { return islocal ? transform.localPosition : transform.position; } set { if (islocal) transform.localPosition = value; else transform.position = value; } }

    Vector3 Target(Vector3 cur, string key)
    {
        var v = cur;
        if (args[key] is Vector3 p) v = p;
        else if (args[key] is Vector2 p2) v = new Vector3(p2.x, p2.y, cur.z);
        else if (args[key] is Transform tr) v = kind == Kind.Scale ? tr.localScale : tr.position;
        if (args["amount"] is Vector3 amt) v = kind == Kind.Scale ? Vector3.Scale(cur, amt) : cur + amt;
        if (args.ContainsKey("x")) v.x = F(args["x"], v.x);
        if (args.ContainsKey("y")) v.y = F(args["y"], v.y);
        if (args.ContainsKey("z")) v.z = F(args["z"], v.z);
        return v;
    }

    void Setup(bool reverse)
    {
        switch (kind)
        {
            case Kind.Move: from = Pos; to = Target(from, "position"); break;
            case Kind.Scale: from = transform.localScale; to = Target(from, "scale"); break;
            case Kind.Rotate: from = transform.localEulerAngles; to = args.ContainsKey("amount") ? from + (Vector3)args["amount"] : Target(from, "rotation"); break;
            case Kind.Shake: from = Pos; to = from; break;
            case Kind.Fade: fromA = CurrentAlpha(); toA = F(args["alpha"] ?? args["a"], 0f); break;
        }
        if (reverse)
        {
            var t = from; from = to; to = t;
            var a = fromA; fromA = toA; toA = a;
            Apply(0f);
        }
    }

    float CurrentAlpha()
    {
        var g = GetComponentsInChildren<Graphic>();
        if (g.Length > 0) return g[0].color.a;
        var s = GetComponentsInChildren<SpriteRenderer>();
        return s.Length > 0 ? s[0].color.a : 1f;
    }

    void Apply(float t)
    {
        switch (kind)
        {
            case Kind.Move: Pos = Vector3.LerpUnclamped(from, to, t); break;
            case Kind.Scale: transform.localScale = Vector3.LerpUnclamped(from, to, t); break;
            case Kind.Rotate: transform.localEulerAngles = Vector3.LerpUnclamped(from, to, t); break;
            case Kind.Shake: Pos = t >= 1f ? from : from + Vector3.Scale((Vector3)(args["amount"] ?? Vector3.zero), new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))) * (1f - t); break;
            case Kind.Fade:
                float a = fromA + (toA - fromA) * t;
                foreach (var g in GetComponentsInChildren<Graphic>(true)) { var c = g.color; c.a = a; g.color = c; }
                foreach (var s in GetComponentsInChildren<SpriteRenderer>(true)) { var c = s.color; c.a = a; s.color = c; }
                break;
        }
    }

    void Send(string which)
    {
        var method = args[which] as string;
        if (string.IsNullOrEmpty(method)) return;
        var target = args[which + "target"] as GameObject ?? gameObject;
        if (target == null) return;
        target.SendMessage(method, args[which + "params"], SendMessageOptions.DontRequireReceiver);
    }

    void Begin()
    {
        foreach (var other in GetComponents<iTween>())      // a newer tween of the same kind replaces a running one
            if (other != this && other.begun && other.kind == kind) { other.enabled = false; Destroy(other); }
        begun = true;
        Send("onstart");
    }

    void Update()
    {
        float dt = args["ignoretimescale"] is bool b && b ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!begun)
        {
            delay -= dt;
            if (delay > 0f) return;
            Begin();
            dt = -delay;
        }
        elapsed += dt;
        // Progress is always linear and the tween runs once: "easetype" and "looptype" are never
        // read here, whereas iTween eases by default (easeOutExpo) and can loop or ping-pong. With
        // time 2 and 0.5 s elapsed, t is 0.25, so a move is a quarter of the way along.
        float t = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
        // Only "onstart" and "oncomplete" are sent; iTween also sends "onupdate" every frame,
        // which never happens here.
        Apply(t);
        if (t < 1f) return;
        Destroy(this);
        Send("oncomplete");
    }
}
