/*
 * Stand-in for the DOTween animation library: tweens of floats, positions, scales and colours,
 * and sequences of them, that move over the engine's frames. A tween plays from its creation,
 * takes its start value when it starts (after its delay, or when its sequence reaches it), ends on
 * its end value, calls OnComplete and stops. Kill stops it where it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        OutQuad,
        InOutSine,
        InOutBack,
        OutBack,
        InBack,
    }

    public enum LoopType
    {
        Yoyo,
    }

    public abstract class Tween
    {
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal Action onComplete;
        internal bool playing = true;
        float elapsed;

        internal Tween()
        {
            DOTween.tweens.Add(this);
        }

        public void Kill()
        {
            playing = false;
            DOTween.tweens.Remove(this);
        }

        public bool IsPlaying()
        {
            return playing;
        }

        /// <summary>Moves the tween on by dt seconds; false once it has ended.</summary>
        internal bool Advance(float dt)
        {
            if (!playing) return false;
            elapsed += dt;
            if (elapsed < delay) return true;
            bool done = GoTo(elapsed - delay);
            if (done)
            {
                playing = false;
                onComplete?.Invoke();
            }
            return !done;
        }

        /// <summary>Shows the tween at a time after its start; true when that is its end.</summary>
        internal abstract bool GoTo(float t);
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> begin;
        Action<float> apply;

        /// <summary>begin reads the start value when the tween starts and returns how to show a fraction.</summary>
        internal Tweener(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
        }

        internal override bool GoTo(float t)
        {
            apply ??= begin();
            bool done = t >= duration - 1e-4f;
            apply(done ? 1f : DOTween.Eased(ease, t / duration));
            return done;
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween, Action callback)> items = new List<(float, Tween, Action)>();
        float lastAt;
        bool yoyo;

        public Sequence Append(Tween tween)
        {
            lastAt = duration;
            return Insert(lastAt, tween, null);
        }

        public Sequence Join(Tween tween)
        {
            return Insert(lastAt, tween, null);
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(Action callback)
        {
            return Insert(duration, null, callback);
        }

        /// <summary>Plays back and forth without end: the game asks for no other loop.</summary>
        public Sequence SetLoops(int loops, LoopType loopType)
        {
            yoyo = true;
            return this;
        }

        public Sequence Play()
        {
            return this;
        }

        Sequence Insert(float at, Tween tween, Action callback)
        {
            if (tween != null)
            {
                DOTween.tweens.Remove(tween);
                duration = Math.Max(duration, at + tween.delay + tween.duration);
            }
            items.Add((at, tween, callback));
            return this;
        }

        internal override bool GoTo(float t)
        {
            if (yoyo && duration > 0)
            {
                // Endless back-and-forth: odd rounds play the nested tweens backwards.
                int round = (int)(t / duration);
                t -= round * duration;
                if (round % 2 == 1) t = duration - t;
            }
            for (int i = 0; i < items.Count; i++)
            {
                (float at, Tween tween, Action callback) = items[i];
                if (t < at + (tween?.delay ?? 0) - 1e-4f) continue;
                if (callback != null)
                {
                    // A callback fires once and is then moved out of reach, even in a looping
                    // sequence, whereas DOTween calls a sequence's callbacks again on each loop.
                    items[i] = (float.MaxValue, null, null);
                    callback();
                }
                else if (tween != null)
                {
                    tween.GoTo(Math.Max(0, t - at - tween.delay));
                }
            }
            return !yoyo && t >= duration - 1e-4f;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                float from = getter();
                return f => setter(from + (endValue - from) * f);
            });
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Step(float dt)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.Advance(dt)) tweens.Remove(tween);
            }
        }

        internal static float Eased(Ease ease, float t)
        {
            const float back = 1.70158f;
            const float inOutBack = back * 1.525f;
            switch (ease)
            {
                case Ease.InOutSine:
                    return (float)(1 - Math.Cos(Math.PI * t)) / 2;
                case Ease.OutBack:
                    return 1 + (back + 1) * (t - 1) * (t - 1) * (t - 1) + back * (t - 1) * (t - 1);
                case Ease.InBack:
                    return (back + 1) * t * t * t - back * t * t;
                case Ease.InOutBack:
                    return t < 0.5f
                        ? 2 * t * 2 * t * ((inOutBack + 1) * 2 * t - inOutBack) / 2
                        : ((2 * t - 2) * (2 * t - 2) * ((inOutBack + 1) * (2 * t - 2) + inOutBack) + 2) / 2;
                default:
                    return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Move(Transform target, bool local, float? x, float? y, float? z, float duration)
        {
            return new Tweener(duration, () =>
            {
                Vector3 from = local ? target.localPosition : target.position;
                return f =>
                {
                    Vector3 now = local ? target.localPosition : target.position;
                    if (x.HasValue) now.x = from.x + (x.Value - from.x) * f;
                    if (y.HasValue) now.y = from.y + (y.Value - from.y) * f;
                    if (z.HasValue) now.z = from.z + (z.Value - from.z) * f;
                    if (local) target.localPosition = now;
                    else target.position = now;
                };
            });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) => Move(target, true, endValue, null, null, duration);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) => Move(target, true, null, endValue, null, duration);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) => Move(target, true, endValue.x, endValue.y, endValue.z, duration);
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) => Move(target, false, endValue.x, endValue.y, endValue.z, duration);
        public static Tweener DOMoveX(this Transform target, float endValue, float duration) => Move(target, false, endValue, null, null, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                Vector3 from = target.localScale;
                return f => target.localScale = from + (endValue - from) * f;
            });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                Color from = target.color;
                return f => target.color = new Color(from.r + (endValue.r - from.r) * f, from.g + (endValue.g - from.g) * f,
                    from.b + (endValue.b - from.b) * f, from.a + (endValue.a - from.a) * f);
            });
        }
    }
}
