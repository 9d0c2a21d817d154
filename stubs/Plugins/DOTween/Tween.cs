// Stand-in for the DOTween plug-in (DG.Tweening): the tween types. A tween runs over the engine's
// frames (see DOTween.cs), waits its delay, takes its start value when it starts, and reaches its end
// value; loops (count, -1 = until killed, Restart/Yoyo) and the eases src names are done (the ease
// curves are the usual textbook formulas). A sequence holds tweens, callbacks and intervals at time
// positions; a nested tween's delay takes sequence time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InOutSine, InQuad, OutQuad, OutQuint, InExpo, OutExpo, InOutExpo }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative;
        internal bool unscaledTime;
        internal TweenCallback onStart, onComplete;
        internal Sequence parent;
        internal bool active = true, playing = true, started, completed;
        internal float position;

        // Length of one loop.
        internal abstract float Duration { get; }
        internal abstract void Startup();
        internal abstract void Render(float loopTime, int loop);

        // Whole length, delay included.
        internal float Span
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + Duration * loops; }
        }

        // Puts the tween at pos (time since it was played, delay included).
        internal void Goto(float pos)
        {
            if (!started)
            {
                if (pos < delay) return;
                started = true;
                Startup();
                DOTween.Fire(onStart);
                if (!active) return;
            }
            float d = Duration;
            float local = Math.Max(0f, pos - delay);
            bool done = d <= 0f ? loops >= 0 : loops >= 0 && local >= d * loops;
            int loop = 0;
            float t = 0f;
            if (done)
            {
                loop = Math.Max(loops, 1) - 1;
                t = d;
            }
            else if (d > 0f)
            {
                loop = (int)(local / d);
                t = local - loop * d;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = d - t;
            Render(t, loop);
            if (done && !completed && active)
            {
                completed = true;
                DOTween.Fire(onComplete);
            }
        }

        // Goto that ends quietly (false) when the target is destroyed or setting a value fails.
        internal bool SafeGoto(float pos)
        {
            var obj = target as UnityEngine.Object;
            if (!ReferenceEquals(obj, null) && obj == null) return false;
            try
            {
                Goto(pos);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Kill, first running to the end (callbacks included) when complete is asked and the tween ends.
        internal void KillNow(bool complete)
        {
            if (complete && active && loops >= 0) SafeGoto(Span);
            DoKill();
        }

        internal virtual void DoKill()
        {
            if (!active) return;
            active = false;
            DOTween.Remove(this);
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();
        float duration;
        float lastInsert;
        float lastT = -1f;
        int lastLoop;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal override float Duration
        {
            get { return duration; }
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(lastInsert, t);
        }

        Sequence Insert(float at, Tween t)
        {
            // An inactive, null or already nested tween is dropped here without any message, where
            // DOTween logs it.
            if (t == null || !t.active || t.parent != null) return this;
            t.parent = this;
            DOTween.Remove(t);
            Add(new Item { at = at, tween = t });
            duration = Math.Max(duration, at + t.Span);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return InsertCallback(duration, callback);
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            Add(new Item { at = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastInsert = duration;
            duration += interval;
            return this;
        }

        void Add(Item item)
        {
            lastInsert = item.at;
            int i = items.Count;
            while (i > 0 && items[i - 1].at > item.at) i--;
            items.Insert(i, item);
        }

        internal override void Startup()
        {
        }

        /// <summary>
        /// The sequence's own ease is never used: children get sequence time unchanged. So SetEase
        /// on a sequence does nothing here, while DOTween eases the sequence's time.
        /// </summary>
        internal override void Render(float t, int loop)
        {
            if (loop != lastLoop)
            {
                bool wasBack = loopType == LoopType.Yoyo && lastLoop % 2 == 1;
                RenderRange(lastT, wasBack ? 0f : duration);
                lastLoop = loop;
                lastT = loopType == LoopType.Yoyo ? (loop % 2 == 1 ? duration : 0f) : -1f;
            }
            RenderRange(lastT, t);
            lastT = t;
        }

        // Moves the children from sequence time `from` to `to`; callbacks passed on the way fire.
        void RenderRange(float from, float to)
        {
            bool forward = to >= from;
            Item[] now = items.ToArray();
            for (int n = 0; n < now.Length; n++)
            {
                if (!active) return;
                Item item = now[forward ? n : now.Length - 1 - n];
                if (item.callback != null)
                {
                    bool crossed = forward ? item.at > from && item.at <= to : item.at < from && item.at >= to;
                    if (crossed) DOTween.Fire(item.callback);
                }
                else if (item.tween.active && (to >= item.at || item.tween.started))
                {
                    float pos = Math.Min(Math.Max(to - item.at, 0f), item.tween.Span);
                    if (!item.tween.SafeGoto(pos)) item.tween.active = false;
                }
            }
        }

        internal override void DoKill()
        {
            if (!active) return;
            base.DoKill();
            foreach (Item item in items)
            {
                if (item.tween != null) item.tween.DoKill();
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    // A tween of one value from its value at start to an end value (T1 = T2 here).
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly Func<T1, T2, float, T1> lerp;
        readonly Func<T1, T2, T2> addToStart;
        readonly float duration;
        T1 startValue;
        T2 endValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
            Func<T1, T2, float, T1> lerp, Func<T1, T2, T2> addToStart)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.addToStart = addToStart;
        }

        internal override float Duration
        {
            get { return duration; }
        }

        internal override void Startup()
        {
            startValue = getter();
            if (isRelative && addToStart != null) endValue = addToStart(startValue, endValue);
        }

        internal override void Render(float t, int loop)
        {
            float f = duration > 0f ? Eases.Evaluate(ease, t / duration) : 1f;
            setter(lerp(startValue, endValue, f));
        }
    }

    internal static class Eases
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * t) - 1) / 2);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.OutQuint: return 1f - (float)Math.Pow(1f - t, 5);
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2;
                default: return t;
            }
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    // The options type of the tweens made here (none are needed).
    public struct NoOptions
    {
    }
}
