// Stand-in for the third-party tween library: written from the game's calls.
// Each tweened GameObject gets one iTween component; its Update (run by the engine's frame loop) advances
// that object's tweens. Arguments come as a Hashtable (keys are matched without case): x, y, z, time
// (default 1 s), delay, easetype (a name or an EaseType), islocal, ignoretimescale, name (for StopByName),
// a (alpha) and namedcolorvalue (the material colour property) for ColorTo, and oncomplete,
// oncompletetarget (default: the tweened object) and oncompleteparams: when a tween ends, its final
// value is set and oncomplete is sent with SendMessage. A new tween of the same kind on the same axes
// replaces the running one. Stop, Stop(go) and StopByName end tweens without calling oncomplete.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// This stub defines only six ease types, while the library defines many more (easeInQuad,
    /// easeInOutSine and others). A name such as "easeInQuad" therefore fails ParseEase here, is
    /// logged, and falls back to easeOutExpo, where the library would ease with it.
    /// </summary>
    public enum EaseType
    {
        linear,
        spring,
        easeOutQuad,
        easeOutExpo,
        easeOutBack,
        easeInBack
    }

    enum Kind { Move, Scale, Rotate, Color, PunchPosition, PunchRotation, PunchScale, ShakePosition, ShakeRotation }

    class Tween
    {
        public Kind kind;
        public string name;
        public float time = 1f, delay, elapsed;
        public EaseType ease = EaseType.easeOutExpo;
        public bool local, ignoreTimeScale, started, done, by;
        public float lastRealTime;
        public bool[] axis = new bool[3];
        public float[] to = new float[3], amount = new float[3], start = new float[3];
        public bool[] channel = new bool[4];
        public float[] toColor = new float[4];
        public string colorProperty = "_Color";
        public Material[] materials;
        public float[][] startColors;
        public string onComplete;
        public GameObject onCompleteTarget;
        public object onCompleteParams;
    }

    static readonly List<iTween> s_Runners = new List<iTween>();
    static readonly System.Random s_Shake = new System.Random(1);

    /// <summary>
    /// All tweens of one object live in this list on a single iTween component. The library instead
    /// adds a separate iTween component for each tween, so GetComponents of iTween finds one
    /// component here where the library would find several.
    /// </summary>
    readonly List<Tween> m_Tweens = new List<Tween>();

    // Pairs of key and value, as the callers write them: Hash("x", 1, "time", 0.5f, ...).
    public static Hashtable Hash(params object[] args)
    {
        // With an odd number of arguments, the library logs an error and returns null. This stub
        // silently drops the trailing key: Hash("x", 1, "time") gives a table holding only x.
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false).by = true; }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false); }
    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, true); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, false); }
    public static void RotateFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, true); }
    public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Color, false); }
    public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchPosition, false); }
    public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchRotation, false); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchScale, false); }

    public static void ColorTo(GameObject target, Color color, float time)
    {
        Launch(target, Hash("r", color.r, "g", color.g, "b", color.b, "a", color.a, "time", time), Kind.Color, false);
    }

    public static void PunchPosition(GameObject target, Vector3 amount, float time) { Launch(target, AxisHash(amount, time), Kind.PunchPosition, false); }
    public static void PunchRotation(GameObject target, Vector3 amount, float time) { Launch(target, AxisHash(amount, time), Kind.PunchRotation, false); }
    public static void InvShakePosition(GameObject target, Vector3 amount, float time) { Launch(target, AxisHash(amount, time), Kind.ShakePosition, false); }
    public static void InvShakeRotation(GameObject target, Vector3 amount, float time) { Launch(target, AxisHash(amount, time), Kind.ShakeRotation, false); }

    // Ends every tween of every object.
    public static void Stop()
    {
        foreach (iTween runner in s_Runners.ToArray())
        {
            if (runner != null)
                runner.StopAll(null);
        }
    }

    // Ends every tween of this object.
    public static void Stop(GameObject target)
    {
        // Here the object's component stays on it with its tween list emptied. The library's Stop
        // destroys the object's iTween components.
        iTween runner = Runner(target, false);
        if (runner != null)
            runner.StopAll(null);
    }

    // Ends the tweens of this object that were given this name.
    public static void StopByName(GameObject target, string name)
    {
        iTween runner = Runner(target, false);
        if (runner != null && name != null)
            runner.StopAll(name);
    }

    public virtual void Update()
    {
        foreach (Tween tween in m_Tweens.ToArray())
        {
            if (!tween.done && Step(tween))
                Finish(tween);
        }
    }

    public virtual void OnDestroy()
    {
        m_Tweens.Clear();
        s_Runners.Remove(this);
    }

    void StopAll(string name)
    {
        foreach (Tween tween in m_Tweens.ToArray())
        {
            if (name == null || tween.name == name)
            {
                tween.done = true;
                m_Tweens.Remove(tween);
            }
        }
    }

    static Hashtable AxisHash(Vector3 amount, float time)
    {
        return Hash("x", amount.x, "y", amount.y, "z", amount.z, "time", time);
    }

    static iTween Runner(GameObject target, bool create)
    {
        if (target == null)
            return null;
        iTween runner = target.GetComponent(typeof(iTween)) as iTween;
        if (runner == null && create)
        {
            runner = target.AddComponent(typeof(iTween)) as iTween;
            s_Runners.RemoveAll(r => r == null);
            s_Runners.Add(runner);
        }
        return runner;
    }

    static Tween Launch(GameObject target, Hashtable args, Kind kind, bool from)
    {
        iTween runner = Runner(target, true);
        if (runner == null)
            return new Tween();
        Dictionary<string, object> a = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        if (args != null)
        {
            foreach (DictionaryEntry e in args)
            {
                if (e.Key != null)
                    a[e.Key.ToString()] = e.Value;
            }
        }

        Tween tween = new Tween();
        tween.kind = kind;
        tween.name = a.ContainsKey("name") && a["name"] != null ? a["name"].ToString() : null;
        tween.time = Math.Max(0f, Float(a, "time", 1f));
        tween.delay = Math.Max(0f, Float(a, "delay", 0f));
        tween.local = Bool(a, "islocal");
        tween.ignoreTimeScale = Bool(a, "ignoretimescale");
        tween.lastRealTime = Time.realtimeSinceStartup;
        if (a.ContainsKey("easetype"))
            tween.ease = ParseEase(a["easetype"]);
        string[] axisKeys = { "x", "y", "z" };
        for (int i = 0; i < 3; i++)
        {
            if (a.ContainsKey(axisKeys[i]))
            {
                tween.axis[i] = true;
                tween.to[i] = Float(a, axisKeys[i], 0f);
            }
        }
        Array.Copy(tween.to, tween.amount, 3);
        if (kind == Kind.Color)
        {
            string[] channelKeys = { "r", "g", "b", "a" };
            for (int i = 0; i < 4; i++)
            {
                if (a.ContainsKey(channelKeys[i]))
                {
                    tween.channel[i] = true;
                    tween.toColor[i] = Float(a, channelKeys[i], 0f);
                }
            }
            if (a.ContainsKey("namedcolorvalue") && a["namedcolorvalue"] != null)
                tween.colorProperty = a["namedcolorvalue"].ToString();
        }
        if (a.ContainsKey("oncomplete") && a["oncomplete"] != null)
            tween.onComplete = a["oncomplete"].ToString();
        tween.onCompleteTarget = a.ContainsKey("oncompletetarget") ? a["oncompletetarget"] as GameObject : null;
        if (tween.onCompleteTarget == null)
            tween.onCompleteTarget = target;
        tween.onCompleteParams = a.ContainsKey("oncompleteparams") ? a["oncompleteparams"] : null;

        if (from)
        {
            // The given values are where the object starts; it returns to where it is now.
            float[] now = runner.Get(tween);
            float[] begin = (float[])now.Clone();
            for (int i = 0; i < 3; i++)
            {
                if (tween.axis[i])
                    begin[i] = tween.to[i];
                tween.axis[i] = true;
            }
            tween.to = now;
            runner.Set(tween, begin);
        }

        runner.Replace(tween);
        runner.m_Tweens.Add(tween);
        return tween;
    }

    // A running tween of the same kind that drives any of the same axes (or colour channels) stops.
    // Kind lists the punches and shakes last.
    void Replace(Tween tween)
    {
        foreach (Tween other in m_Tweens.ToArray())
        {
            if (other.kind != tween.kind)
                continue;
            bool overlap = false;
            for (int i = 0; i < 3; i++)
                overlap |= other.axis[i] && tween.axis[i];
            for (int i = 0; i < 4; i++)
                overlap |= other.channel[i] && tween.channel[i];
            if (overlap)
            {
                // A punch or shake cut short puts the object back first, so the new one starts at rest.
                if (other.started && other.kind >= Kind.PunchPosition)
                    Set(other, other.start);
                other.done = true;
                m_Tweens.Remove(other);
            }
        }
    }

    // Advances the tween; true once it has reached its end.
    bool Step(Tween tween)
    {
        float dt;
        if (tween.ignoreTimeScale)
        {
            float now = Time.realtimeSinceStartup;
            dt = Math.Max(0f, now - tween.lastRealTime);
            tween.lastRealTime = now;
        }
        else
            dt = Time.deltaTime;

        if (tween.delay > 0f)
        {
            tween.delay -= dt;
            if (tween.delay > 0f)
                return false;
            dt = -tween.delay;
            tween.delay = 0f;
        }
        if (!tween.started)
            Begin(tween);
        tween.elapsed += dt;
        float t = tween.time > 0f ? Math.Min(1f, tween.elapsed / tween.time) : 1f;
        Apply(tween, t);
        return t >= 1f;
    }

    void Begin(Tween tween)
    {
        tween.started = true;
        if (tween.kind == Kind.Color)
        {
            List<Material> mats = new List<Material>();
            foreach (Component c in gameObject.GetComponentsInChildren(typeof(Renderer)))
            {
                Renderer r = c as Renderer;
                if (r != null && r.material != null)
                    mats.Add(r.material);
            }
            tween.materials = mats.ToArray();
            tween.startColors = new float[mats.Count][];
            for (int i = 0; i < mats.Count; i++)
            {
                Color c = mats[i].GetColor(tween.colorProperty);
                tween.startColors[i] = new float[] { c.r, c.g, c.b, c.a };
            }
        }
        else
            tween.start = Get(tween);
        // MoveBy: the given values are an offset from where the object is when the tween starts.
        for (int i = 0; i < 3 && tween.by; i++)
            tween.to[i] += tween.start[i];
    }

    void Finish(Tween tween)
    {
        tween.done = true;
        m_Tweens.Remove(tween);
        if (string.IsNullOrEmpty(tween.onComplete) || tween.onCompleteTarget == null)
            return;
        tween.onCompleteTarget.SendMessage(tween.onComplete, tween.onCompleteParams, SendMessageOptions.DontRequireReceiver);
    }

    void Apply(Tween tween, float t)
    {
        switch (tween.kind)
        {
            case Kind.Color:
                float ec = Ease(tween.ease, t);
                for (int m = 0; m < tween.materials.Length; m++)
                {
                    float[] c = (float[])tween.startColors[m].Clone();
                    for (int i = 0; i < 4; i++)
                    {
                        if (tween.channel[i])
                            c[i] = t >= 1f ? tween.toColor[i] : c[i] + (tween.toColor[i] - c[i]) * ec;
                    }
                    if (tween.materials[m] != null)
                        tween.materials[m].SetColor(tween.colorProperty, new Color(c[0], c[1], c[2], c[3]));
                }
                return;
            case Kind.Move:
            case Kind.Scale:
            case Kind.Rotate:
                float e = Ease(tween.ease, t);
                float[] v = (float[])tween.start.Clone();
                for (int i = 0; i < 3; i++)
                {
                    if (!tween.axis[i])
                        continue;
                    float delta = tween.to[i] - tween.start[i];
                    if (tween.kind == Kind.Rotate)
                        delta = ShortestAngle(tween.start[i], tween.to[i]);
                    v[i] = t >= 1f ? tween.start[i] + delta : tween.start[i] + delta * e;
                }
                Set(tween, v);
                return;
            case Kind.PunchPosition:
            case Kind.PunchRotation:
            case Kind.PunchScale:
                // A push towards the amount that swings back and dies out, ending where it started.
                float p = t >= 1f ? 0f : (1f - t) * Mathf.Sin(t * Mathf.PI * 4f);
                float[] punched = new float[3];
                for (int i = 0; i < 3; i++)
                    punched[i] = tween.start[i] + tween.amount[i] * p;
                Set(tween, punched);
                return;
            default:
                // Shaking that grows towards the amount, then the object is put back where it started.
                float[] s = (float[])tween.start.Clone();
                if (t < 1f)
                {
                    for (int i = 0; i < 3; i++)
                        s[i] += tween.amount[i] * t * (float)(s_Shake.NextDouble() * 2.0 - 1.0);
                }
                Set(tween, s);
                return;
        }
    }

    float[] Get(Tween tween)
    {
        Transform tr = transform;
        Vector3 v;
        switch (tween.kind)
        {
            case Kind.Move: v = tween.local ? tr.localPosition : tr.position; break;
            case Kind.Rotate: v = tween.local ? tr.localEulerAngles : tr.eulerAngles; break;
            case Kind.Scale:
            case Kind.PunchScale: v = tr.localScale; break;
            case Kind.PunchRotation:
            case Kind.ShakeRotation: v = tr.localEulerAngles; break;
            default: v = tr.localPosition; break;
        }
        return new float[] { v.x, v.y, v.z };
    }

    void Set(Tween tween, float[] f)
    {
        Transform tr = transform;
        Vector3 v = new Vector3(f[0], f[1], f[2]);
        switch (tween.kind)
        {
            case Kind.Move: if (tween.local) tr.localPosition = v; else tr.position = v; return;
            case Kind.Rotate: if (tween.local) tr.localEulerAngles = v; else tr.eulerAngles = v; return;
            case Kind.Scale:
            case Kind.PunchScale: tr.localScale = v; return;
            case Kind.PunchRotation:
            case Kind.ShakeRotation: tr.localEulerAngles = v; return;
            default: tr.localPosition = v; return;
        }
    }

    // The signed turn from a to b in degrees, the short way round (-180..180].
    static float ShortestAngle(float a, float b)
    {
        float d = (b - a) % 360f;
        if (d > 180f) d -= 360f;
        if (d <= -180f) d += 360f;
        return d;
    }

    static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeOutBack: { const float s = 1.70158f; float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
            case EaseType.easeInBack: { const float s = 1.70158f; return t * t * ((s + 1f) * t - s); }
            case EaseType.spring: return 1f - Mathf.Cos(t * Mathf.PI * 2.5f) * (1f - t) * (1f - t) * (1f - t);
            default: return t;
        }
    }

    static EaseType ParseEase(object value)
    {
        if (value is EaseType)
            return (EaseType)value;
        EaseType ease;
        if (value != null && Enum.TryParse(value.ToString(), true, out ease))
            return ease;
        Debug.Log("iTween: unknown ease type " + value + ", using easeOutExpo");
        return EaseType.easeOutExpo;
    }

    static float Float(Dictionary<string, object> a, string key, float fallback)
    {
        object v;
        if (!a.TryGetValue(key, out v) || v == null)
            return fallback;
        return Convert.ToSingle(v, System.Globalization.CultureInfo.InvariantCulture);
    }

    static bool Bool(Dictionary<string, object> a, string key)
    {
        object v;
        return a.TryGetValue(key, out v) && v is bool && (bool)v;
    }
}
