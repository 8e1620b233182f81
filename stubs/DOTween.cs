// Small working replacement for DOTween (DG.Tweening): tweens and sequences that the stand-in frame
// loop advances by 0.02 s a frame.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening;

/// <summary>
/// Only three eases exist here; DOTween's own Ease has many more values.
/// </summary>
public enum Ease { OutQuad, InBack, OutBack }

/// <summary>Plays by itself from the frame it is made, unless it is put into a Sequence.</summary>
public class Tween
{
    internal const float Tolerance = 1e-4f;
    internal float duration;
    internal Ease ease = Ease.OutQuad;
    internal bool nested;
    float elapsed;
    readonly Func<Action<float>> begin;
    Action<float> apply;
    readonly TaskCompletionSource<bool> completed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>begin reads the start value when the tween starts and returns the setter for a progress of 0 to 1.</summary>
    internal Tween(float duration, Func<Action<float>> begin)
    {
        this.duration = duration;
        this.begin = begin;
        Engine.hooks.Add(() => !nested && !Goto(elapsed += Time.deltaTime));
    }

    public Task AsyncWaitForCompletion() => completed.Task;

    /// <summary>Moves to time t of this tween; true once it is complete.</summary>
    internal bool Goto(float t)
    {
        if (completed.Task.IsCompleted)
        {
            return true;
        }
        bool end = t >= duration - Tolerance;
        Apply(t, end);
        if (end)
        {
            completed.SetResult(true);
        }
        return end;
    }

    internal virtual void Apply(float t, bool end)
    {
        apply ??= begin();
        float x = Math.Clamp(t / duration, 0, 1);
        const float c1 = 1.70158f, c3 = c1 + 1;
        apply(end ? 1 : ease switch
        {
            Ease.InBack => c3 * x * x * x - c1 * x * x,
            Ease.OutBack => 1 + c3 * (x - 1) * (x - 1) * (x - 1) + c1 * (x - 1) * (x - 1),
            _ => 1 - (1 - x) * (1 - x),
        });
    }
}

/// <summary>Its own time runs linearly; appended tweens start one after another.</summary>
public class Sequence : Tween
{
    readonly List<(float at, Tween tween, Action callback)> items = new();
    float lastStart;

    internal Sequence() : base(0, null) { }

    public Sequence Append(Tween tween)
    {
        lastStart = duration;
        return Join(tween);
    }

    public Sequence Join(Tween tween)
    {
        tween.nested = true;
        items.Add((lastStart, tween, null));
        duration = Math.Max(duration, lastStart + tween.duration);
        return this;
    }

    public Sequence AppendInterval(float interval)
    {
        duration += interval;
        return this;
    }

    public Sequence AppendCallback(Action callback)
    {
        items.Add((duration, null, callback));
        return this;
    }

    internal override void Apply(float t, bool end)
    {
        for (int i = 0; i < items.Count; i++)
        {
            (float at, Tween tween, Action callback) = items[i];
            if (end || t >= at - Tolerance)
            {
                if (tween != null)
                {
                    tween.Goto(end ? float.MaxValue : t - at);
                }
                else if (callback != null)
                {
                    items[i] = (at, null, null);
                    callback();
                }
            }
        }
    }
}

public static class DOTween
{
    public static Sequence Sequence() => new Sequence();

    public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
        new Tween(duration, () =>
        {
            float start = getter();
            return e => setter(start * (1 - e) + endValue * e);
        });
}

public static class ShortcutExtensions
{
    public static T SetEase<T>(this T tween, Ease ease) where T : Tween
    {
        tween.ease = ease;
        return tween;
    }

    static Tween To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
        new Tween(duration, () =>
        {
            Vector3 start = getter();
            return e => setter(start * (1 - e) + endValue * e);
        });

    public static Tween DOMove(this Transform t, Vector3 endValue, float duration) =>
        To(() => t.position, v => t.position = v, endValue, duration);

    public static Tween DOScale(this Transform t, float endValue, float duration) =>
        To(() => t.localScale, v => t.localScale = v, Vector3.one * endValue, duration);

    public static Tween DOScaleY(this Transform t, float endValue, float duration) =>
        DOTween.To(() => t.localScale.y, y => t.localScale.y = y, endValue, duration);

    /// <summary>Random turns about z, fading out if asked, back to the start angle at the end.</summary>
    public static Tween DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut) =>
        new Tween(duration, () =>
        {
            float start = t.angle;
            // Vibrato and randomness are ignored here, and a new random angle is drawn every frame
            // about z only. DOTween uses vibrato to set how often it shakes and applies all three
            // axes of strength.
            return e => t.angle = e >= 1 ? start : start + strength.z * UnityEngine.Random.Range(-1f, 1f) * (fadeOut ? 1 - e : 1);
        });

    public static Tween DOFade(this SpriteRenderer r, float alpha, float duration) =>
        DOTween.To(() => r.color.a, a => r.color.a = a, alpha, duration);

    public static Tween DOFade(this Graphic g, float alpha, float duration) =>
        DOTween.To(() => g.color.a, a => g.color.a = a, alpha, duration);

    public static Tween DOFade(this CanvasGroup g, float alpha, float duration) =>
        DOTween.To(() => g.alpha, a => g.alpha = a, alpha, duration);

    public static Tween DOColor(this Camera c, Color endValue, float duration) =>
        new Tween(duration, () =>
        {
            Color start = c.backgroundColor;
            return e => c.backgroundColor = start * (1 - e) + endValue * e;
        });
}
