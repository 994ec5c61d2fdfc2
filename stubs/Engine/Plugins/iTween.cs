// Stand-in for the iTween plug-in: tweens run for real over frames (time, delay, easetype, looptype,
// position/scale/x/y/z, from/to) and send onupdate / oncomplete to their targets by method name.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Only five kinds of tween can be started here (ValueTo, MoveTo, MoveBy, ScaleTo and RotateBy);
/// iTween also has MoveFrom, ShakePosition, PunchScale, ColorTo and many others.
/// </summary>
public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only six ease types exist here, so Enum.Parse in launch throws for names such as easeInQuad
    /// or spring, which iTween accepts.
    /// </summary>
    public enum EaseType { linear, easeOutExpo, easeInOutExpo, easeOutQuart, easeOutBounce, easeInOutBack }

    enum Kind { Value, MoveTo, MoveBy, ScaleTo, RotateBy }

    Kind kind;
    Hashtable args;
    string tweenName;
    float time = 1f, delay, elapsed;
    EaseType ease = EaseType.easeOutExpo;
    string loop = "none";
    bool begun, islocal;
    object from, to;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[((string)args[i]).ToLowerInvariant()] = args[i + 1];
        return h;
    }

    public static void ValueTo(GameObject target, Hashtable args) { launch(target, args, Kind.Value); }
    public static void MoveTo(GameObject target, Hashtable args) { launch(target, args, Kind.MoveTo); }
    public static void MoveBy(GameObject target, Hashtable args) { launch(target, args, Kind.MoveBy); }
    public static void ScaleTo(GameObject target, Hashtable args) { launch(target, args, Kind.ScaleTo); }
    public static void RotateBy(GameObject target, Hashtable args) { launch(target, args, Kind.RotateBy); }

    public static void Stop(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>()) Destroy(t);
    }
    public static void StopByName(GameObject target, string name)
    {
        foreach (iTween t in target.GetComponents<iTween>()) if (t.tweenName == name) Destroy(t);
    }

    /// <summary>
    /// Besides the keys read here and those read later in begin, axes and send, keys that iTween
    /// honours, such as speed, ignoretimescale and onstart, are ignored.
    /// </summary>
    static void launch(GameObject target, Hashtable args, Kind kind)
    {
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = args;
        if (args.ContainsKey("name")) t.tweenName = (string)args["name"];
        if (args.ContainsKey("time")) t.time = Convert.ToSingle(args["time"]);
        if (args.ContainsKey("delay")) t.delay = Convert.ToSingle(args["delay"]);
        if (args.ContainsKey("islocal")) t.islocal = (bool)args["islocal"];
        if (args.ContainsKey("looptype")) t.loop = args["looptype"].ToString().ToLowerInvariant();
        if (args.ContainsKey("easetype"))
        {
            object e = args["easetype"];
            t.ease = e is EaseType ? (EaseType)e : (EaseType)Enum.Parse(typeof(EaseType), e.ToString(), true);
        }
    }

    void begin()
    {
        begun = true;
        Transform tf = transform;
        switch (kind)
        {
            case Kind.Value: from = args["from"]; to = args["to"]; break;
            case Kind.MoveTo:
                Vector3 p = islocal ? tf.localPosition : tf.position;
                from = p;
                to = args.ContainsKey("position") ? (Vector3)args["position"] : axes(p, false);
                break;
            case Kind.MoveBy: from = tf.localPosition; to = tf.localPosition + axes(Vector3.zero, false); break;
            case Kind.ScaleTo: from = tf.localScale; to = args.ContainsKey("scale") ? (Vector3)args["scale"] : axes(tf.localScale, false); break;
            case Kind.RotateBy: from = tf.localEulerAngles; to = tf.localEulerAngles + axes(Vector3.zero, false) * 360f; break;
        }
    }

    Vector3 axes(Vector3 v, bool unused)
    {
        if (args.ContainsKey("x")) v.x = Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) v.y = Convert.ToSingle(args["y"]);
        if (args.ContainsKey("z")) v.z = Convert.ToSingle(args["z"]);
        return v;
    }

    void Update()
    {
        if (delay > 0) { delay -= Time.deltaTime; return; }
        if (!begun) begin();
        elapsed += Time.deltaTime;
        float t = time <= 0 ? 1f : Mathf.Clamp01(elapsed / time);
        apply(lerp(from, to, eased(t)));
        if (t < 1f) return;
        if (loop == "loop") { elapsed = 0; begun = false; return; }
        if (loop == "pingpong") { elapsed = 0; object f = from; from = to; to = f; return; }
        send("oncomplete", "oncompletetarget", "oncompleteparams", null);
        Destroy(this);
    }

    void apply(object value)
    {
        Transform tf = transform;
        switch (kind)
        {
            case Kind.MoveTo: if (islocal) tf.localPosition = (Vector3)value; else tf.position = (Vector3)value; break;
            case Kind.MoveBy: tf.localPosition = (Vector3)value; break;
            case Kind.ScaleTo: tf.localScale = (Vector3)value; break;
            case Kind.RotateBy: tf.localEulerAngles = (Vector3)value; break;
        }
        send("onupdate", "onupdatetarget", "onupdateparams", kind == Kind.Value ? value : null);
    }

    void send(string key, string targetKey, string paramsKey, object value)
    {
        if (!args.ContainsKey(key)) return;
        GameObject target = args.ContainsKey(targetKey) ? (GameObject)args[targetKey] : gameObject;
        if (target == null) return;
        object arg = args.ContainsKey(paramsKey) ? args[paramsKey] : value;
        target.SendMessage((string)args[key], arg);
    }

    static object lerp(object a, object b, float t)
    {
        if (a is Vector3) return new Vector3(l(((Vector3)a).x, ((Vector3)b).x, t), l(((Vector3)a).y, ((Vector3)b).y, t), l(((Vector3)a).z, ((Vector3)b).z, t));
        if (a is Vector2) return new Vector2(l(((Vector2)a).x, ((Vector2)b).x, t), l(((Vector2)a).y, ((Vector2)b).y, t));
        if (a is Color) { Color x = (Color)a, y = (Color)b; return new Color(l(x.r, y.r, t), l(x.g, y.g, t), l(x.b, y.b, t), l(x.a, y.a, t)); }
        // Rect values, which iTween's ValueTo also tweens, are not handled here.
        return l(Convert.ToSingle(a), Convert.ToSingle(b), t);
    }
    static float l(float a, float b, float t) { return a + (b - a) * t; }

    float eased(float t)
    {
        switch (ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeOutQuart: return 1 - (float)Math.Pow(1 - t, 4);
            case EaseType.easeInOutExpo:
                if (t == 0 || t == 1) return t;
                return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
            case EaseType.easeInOutBack:
                float c = 1.70158f * 1.525f;
                return t < 0.5f ? (float)(Math.Pow(2 * t, 2) * ((c + 1) * 2 * t - c)) / 2 : (float)(Math.Pow(2 * t - 2, 2) * ((c + 1) * (t * 2 - 2) + c) + 2) / 2;
            case EaseType.easeOutBounce:
                if (t < 1 / 2.75f) return 7.5625f * t * t;
                if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                if (t < 2.5 / 2.75) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
            default: return t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
        }
    }
}
