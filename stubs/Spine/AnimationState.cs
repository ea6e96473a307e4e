// Stand-in for Spine's AnimationState and TrackEntry (runtime API, own code): tracks, queued entries, delays and Start/End/Complete events.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        /// <summary>
        /// Only Start, End and Complete are sent in this stub; Spine's AnimationState also sends
        /// Interrupt, Dispose and user Event callbacks.
        /// </summary>
        private enum EventType
        {
            Start,
            End,
            Complete
        }

        private readonly SkeletonData data;
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();
        private readonly Queue<KeyValuePair<TrackEntry, EventType>> queue = new Queue<KeyValuePair<TrackEntry, EventType>>();
        private bool draining;

        /// <summary>
        /// Built from SkeletonData in this stub, whereas Spine's AnimationState takes an
        /// AnimationStateData that holds mix durations; so entries here switch at once with no
        /// crossfade.
        /// </summary>
        public AnimationState(SkeletonData data)
        {
            this.data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Complete;

        public float TimeScale { get; set; } = 1f;

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        // Replaces the track's entry (and drops what was queued after it) at once.
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(trackIndex, data.FindAnimation(animationName), loop);
            ClearTrackEntry(trackIndex);
            SetCurrent(entry);
            Drain();
            return entry;
        }

        // Queues after the last entry of the track. A delay > 0 counts from the start of that entry;
        // a delay <= 0 counts from where it completes (the end of its current loop when looping).
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry(trackIndex, data.FindAnimation(animationName), loop);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.Delay = Math.Max(delay, 0f);
                SetCurrent(entry);
                Drain();
                return entry;
            }
            while (last.Next != null)
            {
                last = last.Next;
            }
            if (delay <= 0f)
            {
                delay += TimeToComplete(last);
            }
            entry.Delay = delay;
            last.Next = entry;
            return entry;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                ClearTrackEntry(i);
            }
            tracks.Clear();
            Drain();
        }

        /// <summary>
        /// Internal in this stub; Spine's ClearTrack is public.
        /// </summary>
        internal void ClearTrack(int trackIndex)
        {
            ClearTrackEntry(trackIndex);
            Drain();
        }

        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                var entry = tracks[i];
                if (entry == null)
                {
                    continue;
                }
                float step = delta * entry.TimeScale;
                if (entry.Delay > 0f)
                {
                    entry.Delay -= step;
                    if (entry.Delay > 0f)
                    {
                        continue;
                    }
                    step = -entry.Delay;
                    entry.Delay = 0f;
                }
                Advance(entry, step);
            }
            Drain();
        }

        // Blank animations key no bones or slots, so the pose is left as it is; returns whether any entry plays.
        public bool Apply(Skeleton skeleton)
        {
            if (skeleton == null)
            {
                throw new ArgumentNullException(nameof(skeleton));
            }
            return tracks.Exists(x => x != null && x.Delay <= 0f);
        }

        private void Advance(TrackEntry entry, float step)
        {
            while (true)
            {
                var next = entry.Next;
                float time = entry.TrackTime + step;
                if (next == null || time < next.Delay)
                {
                    Pass(entry, time);
                    return;
                }
                float switchTime = Math.Max(entry.TrackTime, next.Delay);
                float rest = entry.TimeScale > 0f ? (time - switchTime) / entry.TimeScale : 0f;
                Pass(entry, switchTime);
                entry.Next = null;
                next.Delay = 0f;
                tracks[entry.TrackIndex] = next;
                Send(entry, EventType.End);
                Send(next, EventType.Start);
                entry = next;
                step = rest * next.TimeScale;
            }
        }

        private void Pass(TrackEntry entry, float time)
        {
            entry.TrackTime = time;
            float duration = entry.AnimationEnd;
            int reached;
            if (entry.Loop)
            {
                reached = duration > 0f ? (int)Math.Floor(time / duration) : 1;
            }
            else
            {
                reached = time >= duration ? 1 : 0;
            }
            while (entry.completes < reached)
            {
                entry.completes++;
                Send(entry, EventType.Complete);
            }
        }

        private static float TimeToComplete(TrackEntry last)
        {
            float duration = last.AnimationEnd;
            if (duration <= 0f)
            {
                return last.TrackTime;
            }
            if (last.Loop)
            {
                return duration * ((float)Math.Floor(last.TrackTime / duration) + 1f);
            }
            return Math.Max(duration, last.TrackTime);
        }

        private void ClearTrackEntry(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current == null)
            {
                return;
            }
            tracks[trackIndex] = null;
            current.Next = null;
            Send(current, EventType.End);
        }

        private void SetCurrent(TrackEntry entry)
        {
            while (tracks.Count <= entry.TrackIndex)
            {
                tracks.Add(null);
            }
            tracks[entry.TrackIndex] = entry;
            Send(entry, EventType.Start);
        }

        private void Send(TrackEntry entry, EventType type)
        {
            queue.Enqueue(new KeyValuePair<TrackEntry, EventType>(entry, type));
        }

        // Handlers may change the state while events are sent; what they cause is sent after, in order.
        private void Drain()
        {
            if (draining)
            {
                return;
            }
            draining = true;
            try
            {
                while (queue.Count > 0)
                {
                    var item = queue.Dequeue();
                    var entry = item.Key;
                    switch (item.Value)
                    {
                        case EventType.Start:
                            entry.OnStart();
                            Start?.Invoke(entry);
                            break;
                        case EventType.End:
                            entry.OnEnd();
                            End?.Invoke(entry);
                            break;
                        default:
                            entry.OnComplete();
                            Complete?.Invoke(entry);
                            break;
                    }
                }
            }
            finally
            {
                draining = false;
            }
        }
    }

    public class TrackEntry
    {
        internal int completes;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            if (trackIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(trackIndex));
            }
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
            AnimationEnd = animation.Duration;
        }

        public event AnimationState.TrackEntryDelegate Start;
        public event AnimationState.TrackEntryDelegate End;
        public event AnimationState.TrackEntryDelegate Complete;

        public Animation Animation { get; }

        public int TrackIndex { get; }

        /// <summary>
        /// Fixed when the entry is made in this stub, while Spine lets Loop be set on a live entry.
        /// </summary>
        public bool Loop { get; }

        public float TimeScale { get; set; } = 1f;

        // While current: seconds still to wait before TrackTime runs. While queued: the previous entry's
        // TrackTime at which this one becomes current.
        public float Delay { get; internal set; }

        /// <summary>
        /// Settable only inside the assembly here; Spine's TrackEntry has a public TrackTime
        /// setter.
        /// </summary>
        public float TrackTime { get; internal set; }

        /// <summary>
        /// Always the animation's duration in this stub; Spine's AnimationEnd can be set.
        /// </summary>
        public float AnimationEnd { get; }

        public float AnimationTime
        {
            get
            {
                if (Loop)
                {
                    return AnimationEnd > 0f ? TrackTime % AnimationEnd : 0f;
                }
                return Math.Min(TrackTime, AnimationEnd);
            }
        }

        public TrackEntry Next { get; internal set; }

        internal void OnStart()
        {
            Start?.Invoke(this);
        }

        internal void OnEnd()
        {
            End?.Invoke(this);
        }

        internal void OnComplete()
        {
            Complete?.Invoke(this);
        }
    }
}
