// Stand-in for the NGUI toolkit's tweens: each steps itself every frame from `from` to `to`.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public AnimationCurve animationCurve;
    public float delay;
    public float duration = 1f;
    private float elapsed;

    // Applies the value at factor f (0 = from, 1 = to; a curve may overshoot).
    protected abstract void Sample(float f);

    public void PlayForward()
    {
        enabled = true;
    }

    public void ResetToBeginning()
    {
        elapsed = 0f;
        Sample(0f);
    }

    // Waits out the delay, then moves along the curve (linear without one); at the end it sits
    // exactly on `to` and disables itself.
    protected void Update()
    {
        elapsed += Time.deltaTime;
        float t = duration > 0f ? (elapsed - delay) / duration : 1f;
        if (t < 0f)
        {
            return;
        }
        if (t >= 1f)
        {
            Sample(1f);
            enabled = false;
            return;
        }
        Sample(animationCurve != null ? animationCurve.Evaluate(t) : t);
    }

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tween = go.GetComponent<T>();
        if (tween == null)
        {
            tween = go.AddComponent<T>();
        }
        tween.duration = duration;
        tween.elapsed = 0f;
        tween.enabled = true;
        return tween;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Sample(float f)
    {
        UIRect rect = GetComponent<UIRect>();
        if (rect != null)
        {
            rect.alpha = from * (1f - f) + to * f;
        }
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float f)
    {
        transform.localPosition = from * (1f - f) + to * f;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Begin<TweenPosition>(go, duration);
        tween.from = tween.transform.localPosition;
        tween.to = pos;
        return tween;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(float f)
    {
        transform.localScale = from * (1f - f) + to * f;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Begin<TweenScale>(go, duration);
        tween.from = tween.transform.localScale;
        tween.to = scale;
        return tween;
    }
}
