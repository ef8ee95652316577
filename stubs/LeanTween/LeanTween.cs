// Stand-in for LeanTween (global namespace): a time-stepped tween engine. Tweens are stepped once a frame from
// StandIns.Engine.Updating with Time.deltaTime, as LeanTween's own update does.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeInCirc,
    easeInCubic,
    easeInOutCubic,
    easeInOutExpo,
    easeOutCirc,
    easeOutCubic,
    easeOutElastic,
    punch
}

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        StandIns.Engine.Updating += Step;
        StandIns.Engine.Resetting += tweens.Clear;
    }

    // Sizes LeanTween's tween pool; the list here grows as needed.
    public static void init(int maxSimultaneousTweens)
    {
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Vector(go, time, () => t.position, v => t.position = v, to);
    }

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Vector(go, time, () => t.localPosition, v => t.localPosition = v, to);
    }

    public static LTDescr moveX(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Number(go, time, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), to);
    }

    public static LTDescr moveLocalX(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Number(go, time, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), to);
    }

    public static LTDescr moveLocalY(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Number(go, time, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), to);
    }

    // Turns the object by `degrees` about its local `axis` (read as Euler angles, exact for a single-axis turn).
    public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float degrees, float time)
    {
        Transform t = go.transform;
        return Add(go, time, punch =>
        {
            Vector3 from = t.localEulerAngles;
            return e => t.localEulerAngles = from + axis * (degrees * e);
        });
    }

    public static LTDescr rotateY(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        // The angle is lerped straight from eulerAngles.y, which Unity gives in 0..360, so a turn
        // from 350 to 10 goes 340 degrees backwards; LeanTween first moves the target to the
        // equivalent angle nearest the start (here 370) and turns 20 degrees.
        return Number(go, time, () => t.eulerAngles.y, y => t.eulerAngles = new Vector3(t.eulerAngles.x, y, t.eulerAngles.z), to);
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Vector(go, time, () => t.localScale, v => t.localScale = v, to);
    }

    public static LTDescr scaleY(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Number(go, time, () => t.localScale.y, y => t.localScale = new Vector3(t.localScale.x, y, t.localScale.z), to);
    }

    public static LTDescr value(GameObject go, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Number(go, time, () => from, callOnUpdate, to);
    }

    public static LTDescr value(GameObject go, float from, float to, float time)
    {
        LTDescr d = null;
        d = Number(go, time, () => from, v => d.onUpdateFloat?.Invoke(v), to);
        return d;
    }

    public static LTDescr value(GameObject go, Color from, Color to, float time)
    {
        LTDescr d = null;
        d = Add(go, time, punch => e => d.onUpdateColor?.Invoke(Color.Lerp(from, to, e)));
        return d;
    }

    // Stops every tween on go; their onComplete never fires.
    public static void cancel(GameObject go)
    {
        foreach (LTDescr d in tweens)
        {
            if (ReferenceEquals(d.go, go))
            {
                d.cancelled = true;
            }
        }
        tweens.RemoveAll(d => d.cancelled);
    }

    // A punch tween treats `to` as the offset of the shake from the start value.
    static LTDescr Vector(GameObject go, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to)
    {
        return Add(go, time, punch =>
        {
            Vector3 from = get();
            Vector3 end = punch ? from + to : to;
            return e => set(Vector3.LerpUnclamped(from, end, e));
        });
    }

    static LTDescr Number(GameObject go, float time, Func<float> get, Action<float> set, float to)
    {
        return Add(go, time, punch =>
        {
            float from = get();
            float end = punch ? from + to : to;
            return e => set(from + (end - from) * e);
        });
    }

    static LTDescr Add(GameObject go, float time, Func<bool, Action<float>> begin)
    {
        LTDescr d = new LTDescr(go, time, begin);
        tweens.Add(d);
        return d;
    }

    static void Step()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.cancelled)
            {
                continue;
            }
            if (d.go == null)
            {
                d.cancelled = true;
            }
            else if (d.Step(dt))
            {
                d.cancelled = true;
                tweens.Remove(d);
                d.onComplete?.Invoke();
            }
        }
        tweens.RemoveAll(d => d.cancelled);
    }
}

public class LTDescr
{
    internal readonly GameObject go;
    internal bool cancelled;
    internal Action onComplete;
    internal Action<float> onUpdateFloat;
    internal Action<Color> onUpdateColor;
    readonly float time;
    readonly Func<bool, Action<float>> begin;
    Action<float> apply;
    float delay;
    float passed;
    LeanTweenType ease = LeanTweenType.linear;
    AnimationCurve curve;
    bool completeOnStart;

    internal LTDescr(GameObject go, float time, Func<bool, Action<float>> begin)
    {
        this.go = go;
        this.time = time;
        this.begin = begin;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        curve = null;
        return this;
    }

    public LTDescr setEase(AnimationCurve easeCurve)
    {
        curve = easeCurve;
        return this;
    }

    // The stand-in's Time has no time scale, so every tween already runs on unscaled time.
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    // onComplete also fires when the tween starts (after its delay), as well as when it ends.
    public LTDescr setOnCompleteOnStart(bool isOn)
    {
        completeOnStart = isOn;
        return this;
    }

    public LTDescr setOnUpdate(Action<Color> onUpdate)
    {
        onUpdateColor = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        onUpdateFloat = onUpdate;
        return this;
    }

    // Advances the tween by dt; true when it has ended. As in LeanTween, the frame its delay runs out it only
    // counts down, and the start value is read on the first frame it moves.
    internal bool Step(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            return false;
        }
        if (apply == null)
        {
            apply = begin(ease == LeanTweenType.punch && curve == null);
            if (completeOnStart)
            {
                onComplete?.Invoke();
                if (cancelled)
                {
                    return false;
                }
            }
        }
        passed = Math.Min(passed + dt, time);
        float t = time > 0f ? passed / time : 1f;
        apply(curve != null ? curve.Evaluate(t) : Ease(ease, t));
        return passed >= time;
    }

    static float Ease(LeanTweenType type, float t)
    {
        float u = t - 1f;
        switch (type)
        {
            case LeanTweenType.easeInCirc: return 1f - (float)Math.Sqrt(1f - t * t);
            case LeanTweenType.easeOutCirc: return (float)Math.Sqrt(1f - u * u);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return u * u * u + 1f;
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * u * u * u;
            case LeanTweenType.easeInOutExpo:
                if (t <= 0f || t >= 1f)
                {
                    return t;
                }
                return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : 1f - (float)Math.Pow(2, 10 - 20 * t) / 2f;
            case LeanTweenType.easeOutElastic:
                return t >= 1f ? 1f : 1f - (float)(Math.Pow(2, -10 * t) * Math.Cos(t * 20 * Math.PI / 3));
            // LeanTween reads its punch from a fixed, keyed AnimationCurve; this damped sine gives
            // a similar shake, but the values along the way differ.
            case LeanTweenType.punch:
                // A shake that dies away: out to the full offset, back past the start, and to rest on the start value.
                return (float)(Math.Sin(t * Math.PI * 5) * (1 - t));
            default: return t;
        }
    }
}
