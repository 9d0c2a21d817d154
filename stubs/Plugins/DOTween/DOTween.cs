// Stand-in for the DOTween plug-in (DG.Tweening): the DOTween and DOVirtual entry points. Every
// playing tween that is not inside a sequence moves on once per engine frame by Time.deltaTime
// (DOVirtual.DelayedCall: by unscaled time), ticked from the hidden PluginFrameRunner object. A tween
// whose target object is destroyed, or whose value setter fails, is killed quietly; an exception in a
// tween callback is logged and the others go on.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            tweens.Add(t);
            PluginFrameRunner.Register(Update);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            float unscaled = Time.unscaledDeltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.playing || t.parent != null) continue;
                t.position += t.unscaledTime ? unscaled : dt;
                if (!t.SafeGoto(t.position) || t.completed) t.DoKill();
            }
        }

        internal static TweenerCore<T, T, NoOptions> Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter,
            T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var t = new TweenerCore<T, T, NoOptions>(getter, setter, endValue, duration, lerp, add);
            t.target = target;
            Add(t);
            return t;
        }

        internal static float Lerp(float a, float b, float f)
        {
            return a + (b - a) * f;
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float f)
        {
            return new Vector2(Lerp(a.x, b.x, f), Lerp(a.y, b.y, f));
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float f)
        {
            return new Vector3(Lerp(a.x, b.x, f), Lerp(a.y, b.y, f), Lerp(a.z, b.z, f));
        }

        public static TweenerCore<float, float, NoOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, Lerp, (a, b) => a + b);
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, (a, b, f) => (int)Math.Round(Lerp(a, b, f)), (a, b) => a + b);
        }

        public static TweenerCore<Vector2, Vector2, NoOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, Lerp, (a, b) => new Vector2(a.x + b.x, a.y + b.y));
        }

        // Tweens only the alpha of a colour.
        public static TweenerCore<Color, Color, NoOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return Make(null, getter, setter, new Color(0f, 0f, 0f, endValue), duration,
                (a, b, f) => new Color(a.r, a.g, a.b, Lerp(a.a, b.a, f)), (a, b) => new Color(b.r, b.g, b.b, a.a + b.a));
        }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Add(s);
            return s;
        }

        public static int KillAll(bool complete = false)
        {
            Tween[] all = tweens.ToArray();
            foreach (Tween t in all) t.KillNow(complete);
            return all.Length;
        }

        /// <summary>
        /// Matches a tween only by its target, as made or set with SetTarget; DOTween also matches
        /// a tween's id, which no tween here has.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.target == null || !t.target.Equals(targetOrId)) continue;
                t.KillNow(complete);
                n++;
            }
            return n;
        }

        public static int Pause(object targetOrId)
        {
            int n = 0;
            foreach (Tween t in tweens)
            {
                if (t.target != null && t.target.Equals(targetOrId) && t.playing)
                {
                    t.playing = false;
                    n++;
                }
            }
            return n;
        }

        /// <summary>
        /// This counts every tween in the list, whether it was playing or not; DOTween counts only
        /// the tweens the call actually pauses. PlayAll below counts the same way.
        /// </summary>
        public static int PauseAll()
        {
            foreach (Tween t in tweens) t.playing = false;
            return tweens.Count;
        }

        public static int PlayAll()
        {
            foreach (Tween t in tweens) t.playing = true;
            return tweens.Count;
        }
    }

    public static class DOVirtual
    {
        // Calls back after delay seconds (of unscaled time unless ignoreTimeScale is false).
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence().InsertCallback(delay, callback);
            s.unscaledTime = ignoreTimeScale;
            return s;
        }
    }
}
