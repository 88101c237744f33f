// Stand-in for the DOTween tweening plugin: the DOTween class, its frame updater and the shortcut extensions.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenUpdater updater;

        internal static T Add<T>(T t) where T : Tween
        {
            if (updater == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<DOTweenUpdater>();
            }
            tweens.Add(t);
            return t;
        }

        // Tweens of a destroyed updater (the engine was reset) are dropped.
        private static List<Tween> Live()
        {
            if (updater == null)
            {
                tweens.Clear();
            }
            return tweens;
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Add(new Tweener(rel =>
            {
                float a = getter();
                float b = rel ? a + endValue : endValue;
                return k => setter(a + (b - a) * k);
            }, duration));
        }

        public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            return Add(new Tweener(rel =>
            {
                float a = getter().a;
                float b = rel ? a + endValue : endValue;
                return k =>
                {
                    Color c = getter();
                    c.a = a + (b - a) * k;
                    setter(c);
                };
            }, duration));
        }

        internal static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, UnityEngine.Object target)
        {
            return Add(new Tweener(rel =>
            {
                Vector3 a = getter();
                Vector3 b = rel ? a + endValue : endValue;
                return k => setter(a + (b - a) * k);
            }, duration, target));
        }

        internal static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration, UnityEngine.Object target)
        {
            Tweener t = To(getter, setter, endValue, duration);
            t.target = target;
            t.hasTarget = target is not null;
            return t;
        }

        /// <summary>
        /// Returns nothing and takes no complete flag, unlike DOTween's Kill, which returns how
        /// many tweens it killed; here matches are only marked inactive and leave the list at the
        /// next Update.
        /// </summary>
        public static void Kill(object targetOrId)
        {
            foreach (Tween t in Live())
            {
                if ((t.id != null && Equals(t.id, targetOrId)) || (t.hasTarget && ReferenceEquals(t.target, targetOrId)))
                {
                    t.active = false;
                }
            }
        }

        /// <summary>
        /// Returns nothing here, where DOTween's CompleteAll returns the number of tweens
        /// completed.
        /// </summary>
        public static void CompleteAll(bool withCallbacks = false)
        {
            foreach (Tween t in Live().ToArray())
            {
                if (t.active && t.loops >= 0 && !t.TargetGone)
                {
                    t.active = false;
                    t.GotoEnd();
                    if (withCallbacks)
                    {
                        Complete(t);
                    }
                }
            }
        }

        /// <summary>
        /// Returns nothing here, where DOTween's TogglePauseAll returns the number of tweens
        /// toggled.
        /// </summary>
        public static void TogglePauseAll()
        {
            foreach (Tween t in Live())
            {
                t.playing = !t.playing;
            }
        }

        internal static void Update(DOTweenUpdater from, float dt)
        {
            if (!ReferenceEquals(from, updater))
            {
                return;
            }
            int count = tweens.Count;
            for (int i = 0; i < count; i++)
            {
                Tween t = tweens[i];
                if (!t.active || !t.playing)
                {
                    continue;
                }
                if (t.TargetGone)
                {
                    t.active = false;
                    continue;
                }
                if (t.Advance(dt))
                {
                    t.active = false;
                    Complete(t);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }

        // As DOTween's safe mode does, an error in a callback is logged and the other tweens go on.
        private static void Complete(Tween t)
        {
            try
            {
                t.onComplete?.Invoke();
            }
            catch (Exception e)
            {
                Engine.Print("[exception] " + e.GetType().Name + ": " + e.Message + " (tween callback)");
            }
        }
    }

    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(this, Time.deltaTime);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.To(() => t.localScale, v => t.localScale = v, endValue, duration, t);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.To(() => t.position, v => t.position = v, endValue, duration, t);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.To(() => t.localPosition, v => t.localPosition = v, endValue, duration, t);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return DOTween.To(() => t.localPosition.x, x =>
            {
                Vector3 p = t.localPosition;
                p.x = x;
                t.localPosition = p;
            }, endValue, duration, t);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return DOTween.To(() => t.localPosition.y, y =>
            {
                Vector3 p = t.localPosition;
                p.y = y;
                t.localPosition = p;
            }, endValue, duration, t);
        }

        public static Tweener DOFade(this Image image, float endValue, float duration)
        {
            Tweener tw = DOTween.ToAlpha(() => image.color, c => image.color = c, endValue, duration);
            tw.target = image;
            tw.hasTarget = true;
            return tw;
        }
    }
}
