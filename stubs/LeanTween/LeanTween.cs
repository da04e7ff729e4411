// Stand-in for LeanTween (the tween library): tweens advance with the engine's frames, change their targets and call back.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    /// <summary>
    /// The library's enum has more types, such as easeOutElastic. These are the ones eased
    /// computes, with linear handled by its default case.
    /// </summary>
    linear, easeOutQuad, easeInQuad, easeInOutQuad, easeOutCubic, easeInSine, easeInOutSine,
    easeInCirc, easeOutCirc, easeInOutExpo, easeOutBounce, easeSpring
}

/// <summary>
/// Only the setters the game calls are here; the library's LTDescr also has others, for example
/// setDelay.
/// </summary>
public class LTDescr
{
    internal GameObject target;
    internal float time, passed;
    internal Func<Func<float, Vector3>> start;
    internal Func<float, Vector3> apply;
    internal bool started, done, ignoreTimeScale, pingPong, backward;
    internal int loops = 1;
    internal LeanTweenType ease;
    internal Action onStart, onComplete;
    internal Action<object> onCompleteObject;
    internal object onCompleteParam, onUpdateParam;
    internal Action<float> onUpdate;
    internal Action<float, object> onUpdateObject;
    internal Action<Vector3> onUpdateVector3;

    public int uniqueId { get; internal set; }
    public int id { get { return uniqueId; } }

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { ignoreTimeScale = useUnScaledTime; return this; }
    public LTDescr setLoopClamp() { loops = -1; pingPong = false; return this; }
    // Each ping-pong loop is a way there and back; -1 loops forever.
    public LTDescr setLoopPingPong(int loops = -1) { this.loops = loops * 2; pingPong = true; return this; }
    public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnComplete(Action<object> onComplete) { onCompleteObject = onComplete; return this; }
    public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam) { onCompleteObject = onComplete; this.onCompleteParam = onCompleteParam; return this; }
    public LTDescr setOnCompleteParam(object onCompleteParam) { this.onCompleteParam = onCompleteParam; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnUpdateParam(object onUpdateParam) { this.onUpdateParam = onUpdateParam; return this; }
    public LTDescr setOnUpdateVector3(Action<Vector3> onUpdate) { onUpdateVector3 = onUpdate; return this; }
}

/// <summary>
/// There is no init call and no cap on simultaneous tweens here: the list grows as needed, unlike
/// the library's fixed pool.
/// </summary>
public static class LeanTween
{
    static LeanTweenRunner runner;
    static int lastId;

    // The tweens live on the hidden runner object, made by the first call: when the engine resets, they go with it.
    static List<LTDescr> tweens
    {
        get
        {
            if (runner == null)
            {
                GameObject go = new GameObject("~LeanTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<LeanTweenRunner>();
            }
            return runner.tweens;
        }
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return push(gameObject, time, () => { Vector3 from = t.position; return r => t.position = from + (to - from) * r; });
    }

    public static LTDescr move(GameObject gameObject, Vector2 to, float time)
    {
        return move(gameObject, new Vector3(to.x, to.y, gameObject.transform.position.z), time);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return push(gameObject, time, () => { Vector3 from = t.localPosition; return r => t.localPosition = from + (to - from) * r; });
    }

    public static LTDescr moveX(RectTransform rectTrans, float to, float time)
    {
        return push(rectTrans.gameObject, time, () => {
            float from = rectTrans.anchoredPosition.x;
            return r => { Vector2 p = rectTrans.anchoredPosition; p.x = lerp(from, to, r); return rectTrans.anchoredPosition = p; };
        });
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return push(gameObject, time, () => {
            float from = t.position.y;
            return r => { Vector3 p = t.position; p.y = lerp(from, to, r); return t.position = p; };
        });
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return push(gameObject, time, () => {
            float from = t.localPosition.x;
            return r => { Vector3 p = t.localPosition; p.x = lerp(from, to, r); return t.localPosition = p; };
        });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return push(gameObject, time, () => {
            float from = t.localPosition.y;
            return r => { Vector3 p = t.localPosition; p.y = lerp(from, to, r); return t.localPosition = p; };
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return push(gameObject, time, () => { Vector3 from = t.localScale; return r => t.localScale = from + (to - from) * r; });
    }

    // Turning about one local axis adds to that Euler angle (exact for the z axis the game turns about).
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform t = gameObject.transform;
        return push(gameObject, time, () => { Vector3 from = t.localEulerAngles; return r => t.localEulerAngles = from + axis * (add * r); });
    }

    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        return tint(rectTrans.gameObject, rectTrans.GetComponent<Image>(), new Color(0f, 0f, 0f, to), true, time);
    }

    public static LTDescr alphaText(RectTransform rectTransform, float to, float time)
    {
        return tint(rectTransform.gameObject, rectTransform.GetComponent<Text>(), new Color(0f, 0f, 0f, to), true, time);
    }

    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        return tint(rectTrans.gameObject, rectTrans.GetComponent<Image>(), to, false, time);
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return push(canvasGroup.gameObject, time, () => {
            float from = canvasGroup.alpha;
            return r => new Vector3(canvasGroup.alpha = lerp(from, to, r), 0f, 0f);
        });
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return push(gameObject, time, () => r => new Vector3(lerp(from, to, r), 0f, 0f));
    }

    public static LTDescr value(GameObject gameObject, Action<float, object> callOnUpdate, float from, float to, float time)
    {
        LTDescr d = value(gameObject, from, to, time);
        d.onUpdateObject = callOnUpdate;
        return d;
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return push(null, delayTime, null).setOnComplete(callback);
    }

    public static LTDescr delayedCall(float delayTime, Action<object> callback)
    {
        return push(null, delayTime, null).setOnComplete(callback);
    }

    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (ReferenceEquals(d.target, gameObject))
            {
                finish(d, false);
            }
        }
    }

    public static void cancel(int uniqueId)
    {
        cancel(uniqueId, false);
    }

    public static void cancel(int uniqueId, bool callOnComplete)
    {
        LTDescr d = tweens.Find(x => x.uniqueId == uniqueId);
        if (d != null)
        {
            finish(d, callOnComplete);
        }
    }

    public static void cancelAll()
    {
        foreach (LTDescr d in tweens)
        {
            d.done = true;
        }
        tweens.Clear();
    }

    static LTDescr tint(GameObject gameObject, Graphic graphic, Color to, bool alphaOnly, float time)
    {
        return push(gameObject, time, () => {
            Color from = graphic != null ? graphic.color : to;
            return r => {
                if (graphic == null)
                {
                    return Vector3.zero;
                }
                Color c = alphaOnly ? graphic.color : new Color(lerp(from.r, to.r, r), lerp(from.g, to.g, r), lerp(from.b, to.b, r));
                c.a = lerp(from.a, to.a, r);
                graphic.color = c;
                return new Vector3(c.a, 0f, 0f);
            };
        });
    }

    static LTDescr push(GameObject target, float time, Func<Func<float, Vector3>> start)
    {
        LTDescr d = new LTDescr { target = target, time = time, start = start, uniqueId = ++lastId };
        tweens.Add(d);
        return d;
    }

    static void finish(LTDescr d, bool callOnComplete)
    {
        d.done = true;
        tweens.Remove(d);
        if (callOnComplete && d.onComplete != null)
        {
            d.onComplete();
        }
        if (callOnComplete && d.onCompleteObject != null)
        {
            d.onCompleteObject(d.onCompleteParam);
        }
    }

    internal static void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.done)
            {
                continue;
            }
            // A tween whose target was destroyed is dropped without calling back.
            if ((object)d.target != null && d.target == null)
            {
                d.done = true;
                tweens.Remove(d);
                continue;
            }
            if (!d.started)
            {
                d.started = true;
                d.apply = d.start != null ? d.start() : null;
                if (d.onStart != null)
                {
                    d.onStart();
                }
            }
            d.passed += d.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            bool end = d.passed >= d.time;
            float k = end || d.time <= 0f ? 1f : d.passed / d.time;
            if (d.apply != null)
            {
                Vector3 v = d.apply(eased(d.ease, d.backward ? 1f - k : k));
                if (d.onUpdate != null)
                {
                    d.onUpdate(v.x);
                }
                if (d.onUpdateObject != null)
                {
                    d.onUpdateObject(v.x, d.onUpdateParam);
                }
                if (d.onUpdateVector3 != null)
                {
                    d.onUpdateVector3(v);
                }
            }
            if (end && !d.done)
            {
                if (d.loops > 0)
                {
                    d.loops--;
                }
                if (d.loops == 0)
                {
                    finish(d, true);
                    continue;
                }
                d.passed -= d.time;
                d.backward = d.pingPong && !d.backward;
            }
        }
    }

    static float lerp(float from, float to, float r)
    {
        return from + (to - from) * r;
    }

    static float eased(LeanTweenType ease, float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
            case LeanTweenType.easeInOutSine: return (1f - MathF.Cos(t * MathF.PI)) / 2f;
            case LeanTweenType.easeInCirc: return 1f - MathF.Sqrt(1f - t * t);
            case LeanTweenType.easeOutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
            case LeanTweenType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : 1f - MathF.Pow(2f, 10f - 20f * t) / 2f;
            case LeanTweenType.easeOutBounce:
                if (t < 1f / 2.75f) return 7.5625f * t * t;
                if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                t -= 2.625f / 2.75f;
                return 7.5625f * t * t + 0.984375f;
            case LeanTweenType.easeSpring:
                return (MathF.Sin(t * MathF.PI * (0.2f + 2.5f * t * t * t)) * MathF.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
            default: return t;
        }
    }
}

internal class LeanTweenRunner : MonoBehaviour
{
    internal List<LTDescr> tweens = new List<LTDescr>();

    void Update()
    {
        LeanTween.Update();
    }
}
