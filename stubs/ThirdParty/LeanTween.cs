// Stand-in for the LeanTween tweening library (global namespace: LeanTween, LTDescr, LeanTweenType, LTBezierPath).
// Only the calls that src/ makes. Tweens are real: a hidden DontDestroyOnLoad GameObject carries the LeanTween
// component, whose Update advances every tween by Time.deltaTime (Time.unscaledDeltaTime with setIgnoreTimeScale).
// A tween whose GameObject was destroyed is dropped without callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Ease curves and loop modes used by src/.</summary>
public enum LeanTweenType
{
    /// <summary>
    /// Only the curves and loop modes listed here exist, while LeanTween's own enum has many more,
    /// such as easeOutQuad and easeInOutQuad. So the integer values of these members do not match
    /// the library's.
    /// </summary>
    notUsed,
    linear,
    easeInQuad,
    easeOutCubic,
    easeInSine,
    easeOutSine,
    easeInOutSine,
    easeInExpo,
    easeOutExpo,
    easeInCirc,
    easeInBounce,
    easeOutBounce,
    easeInBack,
    easeOutBack,
    easeOutElastic,
    easeSpring,
    punch,
    once,
    clamp,
    pingPong,
}

/// <summary>A path made of cubic Bezier segments, four points each: start, control, control, end.</summary>
public class LTBezierPath
{
    private readonly Vector3[] pts;

    public LTBezierPath(Vector3[] pts)
    {
        this.pts = pts ?? new Vector3[0];
    }

    internal Vector3 point(float ratio)
    {
        int segments = pts.Length / 4;
        if (segments == 0)
            return pts.Length > 0 ? pts[pts.Length - 1] : new Vector3(0f, 0f, 0f);

        float clamped = ratio < 0f ? 0f : (ratio > 1f ? 1f : ratio);
        // Each segment gets an equal share of the ratio, whatever its length, so speed jumps
        // between long and short segments. LeanTween's LTBezierPath splits the ratio by each
        // segment's length. Example with two segments: ratio 0.6 gives scaled 1.2, so segment 1 at
        // t 0.2.
        float scaled = clamped * segments;
        int seg = Math.Min((int)scaled, segments - 1);
        float t = scaled - seg;
        float u = 1f - t;
        // Here the second point of each group is the control nearest the segment's start.
        // LeanTween documents its order as start, end control, start control, end, so the same
        // array bends differently there.
        Vector3 a = pts[seg * 4], b = pts[seg * 4 + 1], c = pts[seg * 4 + 2], d = pts[seg * 4 + 3];
        float wa = u * u * u, wb = 3f * u * u * t, wc = 3f * u * t * t, wd = t * t * t;
        return new Vector3(
            wa * a.x + wb * b.x + wc * c.x + wd * d.x,
            wa * a.y + wb * b.y + wc * c.y + wd * d.y,
            wa * a.z + wb * b.z + wc * c.z + wd * d.z);
    }
}

/// <summary>Four floats carried by every tween (x, y, z, w = r, g, b, a for colours).</summary>
internal struct LTVec
{
    public float x, y, z, w;

    public LTVec(float x, float y = 0f, float z = 0f, float w = 0f)
    {
        this.x = x; this.y = y; this.z = z; this.w = w;
    }

    public static LTVec Of(Vector2 v) { return new LTVec(v.x, v.y); }
    public static LTVec Of(Vector3 v) { return new LTVec(v.x, v.y, v.z); }
    public static LTVec Of(Color c) { return new LTVec(c.r, c.g, c.b, c.a); }

    public Vector2 V2 { get { return new Vector2(x, y); } }
    public Vector3 V3 { get { return new Vector3(x, y, z); } }
    public Color C { get { return new Color(x, y, z, w); } }

    public static LTVec Lerp(LTVec a, LTVec b, float t)
    {
        return new LTVec(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
    }

    public static LTVec AddScaled(LTVec a, LTVec b, float t)
    {
        return new LTVec(a.x + b.x * t, a.y + b.y * t, a.z + b.z * t, a.w + b.w * t);
    }
}

/// <summary>One running tween; the setters return the same object for chaining.</summary>
public class LTDescr
{
    /// <summary>The ease curve; may be set directly after creation.</summary>
    public LeanTweenType tweenType = LeanTweenType.linear;

    private static int nextId;
    private readonly int _uniqueId;
    public int uniqueId { get { return _uniqueId; } }

    internal GameObject target;
    internal bool hasTarget;
    internal bool removed;

    internal float time;
    internal float delay;
    internal float passed;
    internal int direction = 1;
    internal bool started;
    internal bool useUnscaledTime;

    internal LeanTweenType loopType = LeanTweenType.once;
    internal int loopCount;

    internal LTVec from;
    internal LTVec to;
    internal bool fromSet;
    internal Func<LTVec> read;      // reads the current value when the tween starts (after its delay)
    internal Action<LTVec> write;   // writes the eased value
    internal Action<LTVec, LTVec> onStart; // adjusts from/to at start (e.g. shortest rotation)

    private Action onComplete;
    private Action<object> onCompleteObject;
    private object onCompleteParam;
    private bool onCompleteOnRepeat;

    internal Action<float> onUpdateFloat;
    internal Action<Vector2> onUpdateVector2;
    internal Action<Vector3> onUpdateVector3;
    internal Action<Color> onUpdateColor;

    internal LTDescr(GameObject target, float time)
    {
        // Ids simply count up from 1 and are never reused. LeanTween's uniqueId instead packs a
        // pooled slot index with a reuse counter.
        _uniqueId = ++nextId;
        this.target = target;
        hasTarget = target != null;
        this.time = time < 0f ? 0f : time;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        tweenType = easeType;
        return this;
    }

    public LTDescr setEaseOutCubic()
    {
        tweenType = LeanTweenType.easeOutCubic;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool useUnscaledTime)
    {
        this.useUnscaledTime = useUnscaledTime;
        return this;
    }

    public LTDescr setFrom(Vector3 from)
    {
        this.from = LTVec.Of(from);
        fromSet = true;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam = null)
    {
        onCompleteObject = onComplete;
        if (onCompleteParam != null)
            this.onCompleteParam = onCompleteParam;
        return this;
    }

    public LTDescr setOnCompleteParam(object onCompleteParam)
    {
        this.onCompleteParam = onCompleteParam;
        return this;
    }

    /// <summary>Also calls the complete callbacks at the end of every loop cycle.</summary>
    public LTDescr setOnCompleteOnRepeat(bool isOn)
    {
        onCompleteOnRepeat = isOn;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        onUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Vector2> onUpdate)
    {
        onUpdateVector2 = onUpdate;
        return this;
    }

    /// <summary>once ends after one cycle; pingPong runs back and forth; any other type restarts each cycle.
    /// Without a loop count a looping tween runs until cancelled.</summary>
    public LTDescr setLoopType(LeanTweenType loopType)
    {
        this.loopType = loopType;
        return this;
    }

    public LTDescr setLoopCount(int loopCount)
    {
        loopType = LeanTweenType.clamp;
        this.loopCount = loopCount;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        loopType = LeanTweenType.pingPong;
        if (loopCount == 0)
            loopCount = -1;
        return this;
    }

    public LTDescr setLoopOnce()
    {
        loopType = LeanTweenType.once;
        return this;
    }

    internal void CallComplete()
    {
        if (onComplete != null)
            onComplete();
        if (onCompleteObject != null)
            onCompleteObject(onCompleteParam);
    }

    /// <summary>Advances by dt seconds; returns true when the tween has finished.</summary>
    internal bool Advance(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f)
                return false;
            dt = -delay;
            delay = 0f;
        }

        if (!started)
        {
            started = true;
            if (!fromSet && read != null)
                from = read();
            if (onStart != null)
                onStart(from, to);
        }

        passed += dt * direction;
        bool cycleDone = direction > 0 ? passed >= time : passed <= 0f;
        if (passed > time) passed = time;
        if (passed < 0f) passed = 0f;

        Apply(time > 0f ? passed / time : (direction > 0 ? 1f : 0f));

        if (!cycleDone || removed)
            return removed;

        if (loopType == LeanTweenType.once || loopCount == 1)
            return true;

        if (loopCount > 1)
            loopCount--;
        if (onCompleteOnRepeat)
            CallComplete();
        if (loopType == LeanTweenType.pingPong)
            direction = -direction;
        else
            passed = 0f;
        return false;
    }

    private void Apply(float ratio)
    {
        if (hasTarget && target == null)
            return;

        float e = LeanTween.Ease(tweenType, ratio);
        LTVec v = tweenType == LeanTweenType.punch ? LTVec.AddScaled(from, to, e) : LTVec.Lerp(from, to, e);

        if (write != null)
            write(v);
        if (onUpdateFloat != null)
            onUpdateFloat(v.x);
        if (onUpdateVector2 != null)
            onUpdateVector2(v.V2);
        if (onUpdateVector3 != null)
            onUpdateVector3(v.V3);
        if (onUpdateColor != null)
            onUpdateColor(v.C);
    }
}

/// <summary>The tween engine: static entry points plus the component that advances all tweens each frame.</summary>
public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static LeanTween driver;
    private static int maxTweens = 400;
    private static bool warnedFull;

    public static void init(int maxSimultaneousTweens)
    {
        maxTweens = maxSimultaneousTweens;
        EnsureDriver();
    }

    private static void EnsureDriver()
    {
        if (driver != null)
            return;
        GameObject go = new GameObject("~LeanTween");
        DontDestroyOnLoad(go);
        driver = go.AddComponent<LeanTween>();
    }

    private static LTDescr Add(GameObject target, float time, Func<LTVec> read, Action<LTVec> write, LTVec to)
    {
        EnsureDriver();
        LTDescr d = new LTDescr(target, time);
        d.read = read;
        d.write = write;
        d.to = to;
        // LeanTween keeps a fixed pool of this many descriptors and reuses them. Here every tween
        // is a new object, and the list grows past the limit with only this single warning,
        // however often the limit is exceeded afterwards.
        if (tweens.Count >= maxTweens && !warnedFull)
        {
            warnedFull = true;
            Debug.LogWarning("LeanTween: more than " + maxTweens + " tweens at once; raise LeanTween.init(n)");
        }
        tweens.Add(d);
        return d;
    }

    private void Update()
    {
        if (tweens.Count == 0)
            return;
        float dt = Time.deltaTime;
        float udt = Time.unscaledDeltaTime;
        LTDescr[] snapshot = tweens.ToArray();
        for (int i = 0; i < snapshot.Length; i++)
        {
            LTDescr d = snapshot[i];
            if (d.removed)
                continue;
            if (d.hasTarget && d.target == null)
            {
                Remove(d);
                continue;
            }
            bool done;
            // A tween whose advance or callbacks throw is logged and dropped here, and the
            // remaining tweens in the snapshot still run this frame. LeanTween's update does not
            // catch such exceptions.
            try
            {
                done = d.Advance(d.useUnscaledTime ? udt : dt);
            }
            catch (Exception ex)
            {
                Remove(d);
                Debug.LogException(ex);
                continue;
            }
            if (done && !d.removed)
            {
                Remove(d);
                try { d.CallComplete(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }

    private void OnDestroy()
    {
        if (driver == this)
            driver = null;
    }

    private static void Remove(LTDescr d)
    {
        d.removed = true;
        tweens.Remove(d);
    }

    // ---- value ----

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(gameObject, time, null, null, new LTVec(to)).setFromValue(new LTVec(from));
    }

    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time)
    {
        return Add(gameObject, time, null, null, LTVec.Of(to)).setFromValue(LTVec.Of(from));
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        LTDescr d = value(gameObject, from, to, time);
        d.onUpdateFloat = callOnUpdate;
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<Vector2> callOnUpdate, Vector2 from, Vector2 to, float time)
    {
        LTDescr d = value(gameObject, from, to, time);
        d.onUpdateVector2 = callOnUpdate;
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<Vector3> callOnUpdate, Vector3 from, Vector3 to, float time)
    {
        LTDescr d = Add(gameObject, time, null, null, LTVec.Of(to)).setFromValue(LTVec.Of(from));
        d.onUpdateVector3 = callOnUpdate;
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        LTDescr d = Add(gameObject, time, null, null, LTVec.Of(to)).setFromValue(LTVec.Of(from));
        d.onUpdateColor = callOnUpdate;
        return d;
    }

    // ---- move ----

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => LTVec.Of(t.position), v => t.position = v.V3, LTVec.Of(to));
    }

    /// <summary>Moves the anchored position of a UI element.</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Add(rectTrans.gameObject, time, () => LTVec.Of(rectTrans.anchoredPosition),
            v => rectTrans.anchoredPosition = v.V2, LTVec.Of(to));
    }

    /// <summary>Moves the world position along the path; ratio 0 is its start, 1 its end.</summary>
    public static LTDescr move(GameObject gameObject, LTBezierPath path, float time)
    {
        Transform t = gameObject.transform;
        LTDescr d = Add(gameObject, time, null, v => t.position = path.point(v.x), new LTVec(1f));
        return d.setFromValue(new LTVec(0f));
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => new LTVec(t.position.x), v =>
        {
            Vector3 p = t.position; p.x = v.x; t.position = p;
        }, new LTVec(to));
    }

    public static LTDescr moveX(RectTransform rectTrans, float to, float time)
    {
        return Add(rectTrans.gameObject, time, () => new LTVec(rectTrans.anchoredPosition.x), v =>
        {
            Vector2 p = rectTrans.anchoredPosition; p.x = v.x; rectTrans.anchoredPosition = p;
        }, new LTVec(to));
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => new LTVec(t.position.y), v =>
        {
            Vector3 p = t.position; p.y = v.x; t.position = p;
        }, new LTVec(to));
    }

    public static LTDescr moveY(RectTransform rectTrans, float to, float time)
    {
        return Add(rectTrans.gameObject, time, () => new LTVec(rectTrans.anchoredPosition.y), v =>
        {
            Vector2 p = rectTrans.anchoredPosition; p.y = v.x; rectTrans.anchoredPosition = p;
        }, new LTVec(to));
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => LTVec.Of(t.localPosition), v => t.localPosition = v.V3, LTVec.Of(to));
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => new LTVec(t.localPosition.x), v =>
        {
            Vector3 p = t.localPosition; p.x = v.x; t.localPosition = p;
        }, new LTVec(to));
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => new LTVec(t.localPosition.y), v =>
        {
            Vector3 p = t.localPosition; p.y = v.x; t.localPosition = p;
        }, new LTVec(to));
    }

    // ---- scale / size ----

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => LTVec.Of(t.localScale), v => t.localScale = v.V3, LTVec.Of(to));
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => new LTVec(t.localScale.y), v =>
        {
            Vector3 s = t.localScale; s.y = v.x; t.localScale = s;
        }, new LTVec(to));
    }

    public static LTDescr size(RectTransform rectTrans, Vector2 to, float time)
    {
        return Add(rectTrans.gameObject, time, () => LTVec.Of(rectTrans.sizeDelta), v => rectTrans.sizeDelta = v.V2, LTVec.Of(to));
    }

    // ---- colour ----

    /// <summary>Colours the renderers of the object and its children (sprite colour, else material colour).</summary>
    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        return Add(gameObject, time, () => LTVec.Of(ReadRendererColor(gameObject)), v => WriteRendererColor(gameObject, v.C), LTVec.Of(to));
    }

    /// <summary>Colours the UI graphic (e.g. Image) of the element.</summary>
    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        return Add(rectTrans.gameObject, time, () =>
        {
            Graphic g = rectTrans.GetComponent<Graphic>();
            return LTVec.Of(g != null ? g.color : Color.white);
        }, v =>
        {
            Graphic g = rectTrans.GetComponent<Graphic>();
            if (g != null) g.color = v.C;
        }, LTVec.Of(to));
    }

    /// <summary>Colours the UI Text of the element.</summary>
    public static LTDescr colorText(RectTransform rectTrans, Color to, float time)
    {
        return Add(rectTrans.gameObject, time, () =>
        {
            Text txt = rectTrans.GetComponent<Text>();
            return LTVec.Of(txt != null ? txt.color : Color.white);
        }, v =>
        {
            Text txt = rectTrans.GetComponent<Text>();
            if (txt != null) txt.color = v.C;
        }, LTVec.Of(to));
    }

    private static Color ReadRendererColor(GameObject gameObject)
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            SpriteRenderer sr = renderers[i] as SpriteRenderer;
            if (sr != null)
                return sr.color;
            if (renderers[i].material != null)
                return renderers[i].material.color;
        }
        return Color.white;
    }

    private static void WriteRendererColor(GameObject gameObject, Color c)
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            SpriteRenderer sr = renderers[i] as SpriteRenderer;
            if (sr != null)
                sr.color = c;
            else if (renderers[i].material != null)
                renderers[i].material.color = c;
        }
    }

    // ---- rotation ----

    /// <summary>Turns the world Euler angles to the given ones, each axis the short way round.</summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        LTDescr d = Add(gameObject, time, () => LTVec.Of(t.eulerAngles), v => t.eulerAngles = v.V3, LTVec.Of(to));
        d.onStart = (f, target) =>
        {
            d.to = new LTVec(ClosestAngle(f.x, target.x), ClosestAngle(f.y, target.y), ClosestAngle(f.z, target.z));
        };
        return d;
    }

    /// <summary>Turns the local Z angle from its current value to the given one (no wrapping, so 180 to 360 is a half turn).</summary>
    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => new LTVec(t.localEulerAngles.z), v =>
        {
            Vector3 e = t.localEulerAngles; e.z = v.x; t.localEulerAngles = e;
        }, new LTVec(to));
    }

    /// <summary>Turns the object by add degrees about the local axis, starting from its rotation when the tween starts.</summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform t = gameObject.transform;
        Quaternion start = t.localRotation;
        LTDescr d = Add(gameObject, time, null, v => t.localRotation = start * Quaternion.AngleAxis(v.x, axis), new LTVec(add));
        d.setFromValue(new LTVec(0f));
        d.onStart = (f, target) => { start = t.localRotation; };
        return d;
    }

    private static float ClosestAngle(float from, float to)
    {
        float diff = (to - from) % 360f;
        if (diff > 180f) diff -= 360f;
        if (diff < -180f) diff += 360f;
        return from + diff;
    }

    // ---- delayed call ----

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, delayTime, null, null, new LTVec(0f)).setOnComplete(callback);
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        return Add(gameObject, delayTime, null, null, new LTVec(0f)).setOnComplete(callback);
    }

    // ---- cancel / query ----

    public static void cancel(GameObject gameObject)
    {
        cancel(gameObject, false);
    }

    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        if (gameObject == null)
            return;
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!d.removed && d.target == gameObject)
                Cancel(d, callOnComplete);
        }
    }

    public static void cancel(GameObject gameObject, int uniqueId, bool callOnComplete)
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!d.removed && d.uniqueId == uniqueId && d.target == gameObject)
                Cancel(d, callOnComplete);
        }
    }

    public static void cancel(RectTransform rectTrans)
    {
        if (rectTrans != null)
            cancel(rectTrans.gameObject, false);
    }

    public static void cancelAll()
    {
        cancelAll(false);
    }

    public static void cancelAll(bool callComplete)
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!d.removed)
                Cancel(d, callComplete);
        }
    }

    private static void Cancel(LTDescr d, bool callOnComplete)
    {
        Remove(d);
        if (callOnComplete)
            d.CallComplete();
    }

    public static bool isTweening(GameObject gameObject)
    {
        if (gameObject == null)
            return false;
        for (int i = 0; i < tweens.Count; i++)
        {
            if (!tweens[i].removed && tweens[i].target == gameObject)
                return true;
        }
        return false;
    }

    public static bool isTweening(RectTransform rectTrans)
    {
        return rectTrans != null && isTweening(rectTrans.gameObject);
    }

    // ---- easing (standard formulas) ----

    internal static float Ease(LeanTweenType type, float t)
    {
        const float PI = (float)Math.PI;
        const float back = 1.70158f;
        switch (type)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutCubic:
                return 1f - (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInSine:
                return 1f - (float)Math.Cos(t * PI / 2f);
            case LeanTweenType.easeOutSine:
                return (float)Math.Sin(t * PI / 2f);
            case LeanTweenType.easeInOutSine:
                return -((float)Math.Cos(PI * t) - 1f) / 2f;
            case LeanTweenType.easeInExpo:
                return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
            case LeanTweenType.easeOutExpo:
                return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case LeanTweenType.easeInCirc:
                return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
            case LeanTweenType.easeOutBounce:
                return BounceOut(t);
            case LeanTweenType.easeInBounce:
                return 1f - BounceOut(1f - t);
            case LeanTweenType.easeInBack:
                return (back + 1f) * t * t * t - back * t * t;
            case LeanTweenType.easeOutBack:
            {
                float u = t - 1f;
                return 1f + (back + 1f) * u * u * u + back * u * u;
            }
            case LeanTweenType.easeOutElastic:
                if (t <= 0f) return 0f;
                if (t >= 1f) return 1f;
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3))) + 1f;
            case LeanTweenType.easeSpring:
            {
                // overshoots the target, then settles on it
                float u = 1f - t;
                return 1f - (float)Math.Cos(2.5 * Math.PI * t) * u * u * u;
            }
            case LeanTweenType.punch:
            {
                // 0 -> about 1 -> damped swings -> 0: the value kicks by "to" and returns to where it started
                if (t <= 0f || t >= 1f) return 0f;
                float u = 1f - t;
                // LeanTween takes punch from a keyframed AnimationCurve. This damped sine only
                // follows its rough shape: 0 at both ends, a first peak near 1.25·sin(0.5π)·0.89²
                // ≈ 0.99 at t ≈ 0.11, then shrinking swings.
                return 1.25f * (float)Math.Sin(4.5 * Math.PI * t) * u * u;
            }
            default:
                return t;
        }
    }

    private static float BounceOut(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}

internal static class LTDescrInternal
{
    /// <summary>Fixes the start value, as value tweens and paths do.</summary>
    internal static LTDescr setFromValue(this LTDescr d, LTVec from)
    {
        d.from = from;
        d.fromSet = true;
        return d;
    }
}
