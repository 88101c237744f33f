// Stand-in for the DOTween tweening plugin: tweens, their settings and the easing curves.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        OutQuad,
        InBack,
        OutBack,
        OutQuart,
        OutExpo,
        InOutCirc,
        OutElastic
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        internal object id;
        internal UnityEngine.Object target;
        internal bool hasTarget;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative;
        internal TweenCallback onComplete;
        internal bool active = true;
        internal bool playing = true;
        private float elapsed;
        private bool started;
        private readonly Func<bool, Action<float>> startup;
        private Action<float> apply;

        internal Tween(Func<bool, Action<float>> startup, float duration, UnityEngine.Object target)
        {
            this.startup = startup;
            this.duration = duration;
            this.target = target;
            hasTarget = target is not null;
        }

        internal bool TargetGone
        {
            get { return hasTarget && target == null; }
        }

        // Advances by dt seconds; returns true once the tween has reached its end.
        internal bool Advance(float dt)
        {
            if (!started)
            {
                if (delay > 0)
                {
                    delay -= dt;
                    if (delay > 0)
                    {
                        return false;
                    }
                    dt = -delay;
                }
                started = true;
                apply = startup(relative);
            }
            elapsed += dt;
            if (loops >= 0 && elapsed >= duration * loops - 1e-5f)
            {
                GotoEnd();
                return true;
            }
            int loop = duration > 0 ? (int)(elapsed / duration) : 0;
            float k = duration > 0 ? (elapsed - loop * duration) / duration : 1;
            Apply(loop, k);
            return false;
        }

        internal void GotoEnd()
        {
            if (!started)
            {
                started = true;
                apply = startup(relative);
            }
            Apply(Math.Max(loops, 1) - 1, 1);
        }

        private void Apply(int loop, float k)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                k = 1 - k;
            }
            apply(Evaluate(ease, k));
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float back = 1.70158f;
            switch (ease)
            {
                case Ease.InBack:
                    return t * t * ((back + 1) * t - back);
                case Ease.OutBack:
                    t -= 1;
                    return 1 + t * t * ((back + 1) * t + back);
                case Ease.OutQuart:
                    return 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t);
                case Ease.OutExpo:
                    return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? (1 - MathF.Sqrt(1 - 4 * t * t)) / 2
                        : (1 + MathF.Sqrt(1 - (2 - 2 * t) * (2 - 2 * t))) / 2;
                case Ease.OutElastic:
                    // decaying sine with a period of 0.3 of the duration
                    if (t <= 0 || t >= 1)
                    {
                        return t <= 0 ? 0 : 1;
                    }
                    return 1 + MathF.Pow(2, -10 * t) * MathF.Sin((t - 0.075f) * 2 * MathF.PI / 0.3f);
                default:
                    return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(Func<bool, Action<float>> startup, float duration, UnityEngine.Object target = null)
            : base(startup, duration, target)
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            t.loopType = loopType;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.relative = true;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
