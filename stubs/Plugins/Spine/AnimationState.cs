// Stand-in for the Spine runtime's Skeleton, AnimationState and TrackEntry (namespace Spine): no bones are
// posed. Every animation lasts AnimationState.Duration (1 s) of game time; when a track reaches it,
// Complete fires (each loop for a looping one) and a non-looping one then ends (End fires) and the queued
// next one (AddAnimation) starts. Start fires when an entry begins.
using System.Collections.Generic;

namespace Spine
{
    public class Skeleton
    {
        public float a = 1f;
    }

    public class TrackEntry
    {
        internal string animationName;
        internal bool loop;
        internal float trackTime;
        internal TrackEntry next;

        public event AnimationState.TrackEntryDelegate Start, End, Complete;

        internal void OnStart() { if (Start != null) Start(this); }
        internal void OnEnd() { if (End != null) End(this); }
        internal void OnComplete() { if (Complete != null) Complete(this); }
        public override string ToString() { return animationName; }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Start, End, Complete;

        public const float Duration = 1f;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { animationName = animationName, loop = loop };
            var current = GetCurrent(trackIndex);
            if (current != null) FireEnd(current);
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = entry;
            FireStart(entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var current = GetCurrent(trackIndex);
            if (current == null) return SetAnimation(trackIndex, animationName, loop);
            var entry = new TrackEntry { animationName = animationName, loop = loop };
            var last = current;
            while (last.next != null) last = last.next;
            last.next = entry;
            return entry;
        }

        // Called by SkeletonAnimation.Update with the frame's game time.
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                var entry = tracks[i];
                if (entry == null) continue;
                entry.trackTime += delta;
                if (entry.trackTime < Duration) continue;
                FireComplete(entry);
                if (tracks[i] != entry) continue; // a handler set another animation
                if (entry.loop && entry.next == null)
                {
                    entry.trackTime -= Duration;
                    continue;
                }
                var next = entry.next;
                tracks[i] = next;
                FireEnd(entry);
                if (next != null && tracks[i] == next) FireStart(next);
            }
        }

        void FireStart(TrackEntry e) { e.OnStart(); if (Start != null) Start(e); }
        void FireEnd(TrackEntry e) { e.OnEnd(); if (End != null) End(e); }
        void FireComplete(TrackEntry e) { e.OnComplete(); if (Complete != null) Complete(e); }
    }
}
