// Stand-in for the Spine runtime (namespace Spine): tracks of animation entries that end after a fixed time.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string Name { get; }
        public Animation(string name) { Name = name; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public float AnimationEnd { get; set; }
        internal TrackEntry next;
    }

    public class AnimationState
    {
        // The stand-in has no skeleton data, so every named animation lasts this long (in animation time).
        public const float AnimationLength = 1f;

        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public event TrackEntryDelegate Start, End, Complete;
        public float TimeScale { get; set; } = 1f;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

        static TrackEntry NewEntry(int track, string name, float length, bool loop)
            => new TrackEntry { Animation = new Animation(name), TrackIndex = track, Loop = loop, AnimationEnd = length };

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
            => SetCurrent(NewEntry(trackIndex, animationName, AnimationLength, loop));

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
            => SetCurrent(NewEntry(trackIndex, "<empty>", 0f, false));

        // Queues the entry after the last one of the track; a delay <= 0 counts from the end of that one.
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var last = GetCurrent(trackIndex);
            var e = NewEntry(trackIndex, animationName, AnimationLength, loop);
            if (last == null) { SetCurrent(e).Delay = Math.Max(0f, delay); return e; }
            while (last.next != null) last = last.next;
            if (delay <= 0f)
            {
                float d = last.AnimationEnd;
                delay += d == 0f ? last.TrackTime : last.Loop ? d * (1 + (int)(last.TrackTime / d)) : Math.Max(d, last.TrackTime);
            }
            e.Delay = Math.Max(0f, delay);
            last.next = e;
            return e;
        }

        TrackEntry SetCurrent(TrackEntry e)
        {
            ClearTrack(e.TrackIndex);
            while (tracks.Count <= e.TrackIndex) tracks.Add(null);
            tracks[e.TrackIndex] = e;
            Start?.Invoke(e);
            return e;
        }

        public void ClearTrack(int trackIndex)
        {
            var e = GetCurrent(trackIndex);
            if (e == null) return;
            tracks[trackIndex] = null;
            End?.Invoke(e);
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
        }

        // Advances every track: raises Complete at the end of each loop, then moves to the queued entry when its delay is reached.
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                var e = tracks[i];
                if (e == null) continue;
                float d = delta * e.TimeScale;
                if (e.Delay > 0f)
                {
                    e.Delay -= d;
                    if (e.Delay > 0f) continue;
                    d = -e.Delay;
                    e.Delay = 0f;
                }
                float before = e.TrackTime, end = e.AnimationEnd;
                e.TrackTime += d;
                if (end > 0f && (e.Loop ? (int)(e.TrackTime / end) > (int)(before / end) : before < end && e.TrackTime >= end))
                    Complete?.Invoke(e);
                var n = e.next;
                if (n == null || tracks[i] != e || e.TrackTime < n.Delay) continue;
                n.TrackTime = e.TrackTime - n.Delay;
                n.Delay = 0f;
                tracks[i] = n;
                End?.Invoke(e);
                Start?.Invoke(n);
            }
        }
    }

    public class Skeleton
    {
        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;

        // The stand-in skeleton has no bones or slots to pose, so the setup pose is always the one shown.
        public void SetToSetupPose() { }
        public void SetSlotsToSetupPose() { }
    }
}
