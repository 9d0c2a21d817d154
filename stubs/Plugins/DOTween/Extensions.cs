// Stand-in for the DOTween plug-in (DG.Tweening): the extension methods src calls, i.e. the tween
// settings (SetEase, SetLoops, SetDelay, SetTarget, SetRelative, OnStart, OnComplete), Play/Kill, and the
// shortcut tweens (and DOKill) on Transform, RectTransform and CanvasGroup. The shortcut target is
// the component, so a tween stops quietly when its object is destroyed.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// In DOTween these setters return a null or killed tween unchanged; here a null tween throws,
    /// and a killed tween still takes the setting.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.isRelative = isRelative;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// A null tween throws here; DOTween returns it unchanged.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween
        {
            t.playing = true;
            return t;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) t.KillNow(complete);
        }
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<Vector3, Vector3, NoOptions> V3(object target, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float duration)
        {
            return DOTween.Make(target, g, s, end, duration, DOTween.Lerp, (a, b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z));
        }

        static TweenerCore<float, float, NoOptions> F(object target, DOGetter<float> g, DOSetter<float> s, float end, float duration)
        {
            return DOTween.Make(target, g, s, end, duration, DOTween.Lerp, (a, b) => a + b);
        }

        public static TweenerCore<Vector3, Vector3, NoOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, NoOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<float, float, NoOptions> DOScaleY(this Transform target, float endValue, float duration)
        {
            return F(target, () => target.localScale.y, y => { Vector3 v = target.localScale; v.y = y; target.localScale = v; }, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, NoOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static TweenerCore<float, float, NoOptions> DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return F(target, () => target.localPosition.x, x => { Vector3 v = target.localPosition; v.x = x; target.localPosition = v; }, endValue, duration);
        }

        public static TweenerCore<float, float, NoOptions> DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return F(target, () => target.localPosition.y, y => { Vector3 v = target.localPosition; v.y = y; target.localPosition = v; }, endValue, duration);
        }

        public static TweenerCore<float, float, NoOptions> DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            return F(target, () => target.localPosition.z, z => { Vector3 v = target.localPosition; v.z = z; target.localPosition = v; }, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, NoOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, mode);
        }

        public static TweenerCore<Vector3, Vector3, NoOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, mode);
        }

        // Euler angles: Fast turns each axis the short way to the end angle, FastBeyond360 turns by
        // the whole difference (so -360 is one full turn).
        static TweenerCore<Vector3, Vector3, NoOptions> Rotate(Transform target, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float duration, RotateMode mode)
        {
            Func<float, float, float> to = (a, b) => mode == RotateMode.Fast ? a + ShortDelta(a, b) : b;
            return DOTween.Make(target, g, s, end, duration,
                (a, b, f) => DOTween.Lerp(a, new Vector3(to(a.x, b.x), to(a.y, b.y), to(a.z, b.z)), f),
                (a, b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z));
        }

        static float ShortDelta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        // Shakes localPosition by up to `strength`, fading out, and ends where it started.
        public static TweenerCore<Vector3, Vector3, NoOptions> DOShakePosition(this Transform target, float duration, Vector3 strength)
        {
            // DOTween's shake jumps in random directions, with randomness 90 by default. This one
            // moves only back and forth along strength, on a sine that fades out, with 10
            // half-waves over the duration. For example, at f = 0.05 the offset is 0.95 ×
            // strength.
            const float vibrato = 10f;
            var t = DOTween.Make(target, () => target.localPosition, v => target.localPosition = v, strength, duration,
                (a, b, f) =>
                {
                    float k = (1f - f) * (float)Math.Sin(f * vibrato * Math.PI);
                    return new Vector3(a.x + b.x * k, a.y + b.y * k, a.z + b.z * k);
                }, null);
            t.ease = Ease.Linear;
            return t;
        }

        public static TweenerCore<Vector2, Vector2, NoOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            DOSetter<Vector2> set = v => target.anchoredPosition = snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v;
            return DOTween.Make(target, () => target.anchoredPosition, set, endValue, duration,
                DOTween.Lerp, (a, b) => new Vector2(a.x + b.x, a.y + b.y));
        }

        // Kills the tweens made on this component.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static TweenerCore<float, float, NoOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return F(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }
    }
}
