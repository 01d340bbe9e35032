// Stand-in for the Spine runtime's AnimationState, TrackEntry and Animation (Spine): tracks of named
// animations with times only; Complete fires each time an entry reaches the end of its animation.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string name;
        public float duration;

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }
    }

    public class TrackEntry
    {
        public Animation animation;
        public int trackIndex;
        public bool loop;
        public float trackTime;
        // Current entry: time left before it starts. Queued entry: the previous entry's trackTime at
        // which it takes over.
        public float delay;
        public float timeScale = 1f;
        internal TrackEntry next;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        readonly Func<string, float> durationOf;

        // durationOf gives an animation's length in seconds.
        public AnimationState(Func<string, float> durationOf)
        {
            this.durationOf = durationOf;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = NewEntry(trackIndex, animationName, loop);
            Expand(trackIndex);
            tracks[trackIndex] = entry;
            return entry;
        }

        // delay <= 0 starts the entry when the previous one ends (its duration plus delay).
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = NewEntry(trackIndex, animationName, loop);
            Expand(trackIndex);
            TrackEntry last = tracks[trackIndex];
            if (last == null)
            {
                entry.delay = Math.Max(0f, delay);
                tracks[trackIndex] = entry;
                return entry;
            }
            while (last.next != null)
            {
                last = last.next;
            }
            entry.delay = delay <= 0 ? Math.Max(0f, last.animation.duration + delay) : delay;
            last.next = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < tracks.Count)
            {
                // Only empties the slot, so queued entries go with it and no event fires. Spine's
                // ClearTrack fires End for the current entry.
                tracks[trackIndex] = null;
            }
        }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry e = tracks[i];
                if (e == null)
                {
                    continue;
                }
                float d = delta * e.timeScale;
                if (e.delay > 0)
                {
                    e.delay -= d;
                    if (e.delay > 0)
                    {
                        continue;
                    }
                    d = -e.delay;
                    e.delay = 0;
                }
                float before = e.trackTime;
                e.trackTime += d;
                float dur = e.animation.duration;
                int completions;
                if (dur <= 0)
                {
                    completions = before == 0 && (e.trackTime > 0 || d == 0) ? 1 : 0;
                }
                else if (e.loop)
                {
                    completions = (int)(e.trackTime / dur) - (int)(before / dur);
                }
                else
                {
                    completions = before < dur && e.trackTime >= dur ? 1 : 0;
                }
                for (int k = 0; k < completions && tracks[i] == e; k++)
                {
                    Complete?.Invoke(e);
                }
                // A handler may have set, added or cleared this track.
                if (tracks[i] != e)
                {
                    continue;
                }
                TrackEntry n = e.next;
                if (n != null && e.trackTime >= n.delay)
                {
                    n.delay = 0;
                    tracks[i] = n;
                }
            }
        }

        /// <summary>
        /// Any name is accepted here, and its length comes from durationOf, or is 1 second when
        /// durationOf is null. Spine looks the name up in the skeleton data and throws when it is
        /// not found.
        /// </summary>
        TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
        {
            if (animationName == null)
            {
                throw new ArgumentNullException(nameof(animationName), "animationName cannot be null.");
            }
            return new TrackEntry
            {
                animation = new Animation(animationName, durationOf != null ? durationOf(animationName) : 1f),
                trackIndex = trackIndex,
                loop = loop
            };
        }

        void Expand(int trackIndex)
        {
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
        }
    }
}
