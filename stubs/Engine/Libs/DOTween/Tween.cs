// Stand-in for DOTween's Tween / Tweener / Sequence (DG.Tweening): a tween is a timeline of
// delay + duration * loops, moved forward by DOTween's frame hook; callbacks fire in the order
// OnStart, OnUpdate, OnComplete, then OnKill.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public abstract class Tween
    {
        // Float steps of 1/45 s do not always add up to a whole duration.
        const float Epsilon = 1e-4f;

        internal Object target;
        internal bool hasTarget;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal Ease ease;
        internal bool autoKill = true;
        internal bool isPlaying = true;
        internal bool started, completed, killed;
        internal float elapsed;
        internal int loopIndex;
        internal Sequence owner;
        internal TweenCallback onStart, onUpdate, onComplete, onKill;

        // Captures the start values, when the tween first leaves its delay.
        internal abstract void Startup();

        // Sets the animated value for a time inside one loop (0..duration; duration = exact end).
        internal abstract void Apply(float loopTime);

        internal virtual bool TargetGone()
        {
            return hasTarget && target == null;
        }

        // One loop round, used to place the tween in a sequence (endless loops count once).
        internal float SpanInSequence
        {
            get { return delay + duration * Math.Max(loops, 1); }
        }

        // Moves the tween to a time measured from its start, delay included.
        internal void Goto(float time)
        {
            if (killed || completed)
            {
                return;
            }
            elapsed = time;
            if (elapsed < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
                Fire(onStart);
            }
            float t = elapsed - delay;
            if (loops >= 0 && t >= duration * loops - Epsilon)
            {
                Apply(duration);
                Fire(onUpdate);
                completed = true;
                isPlaying = false;
                Fire(onComplete);
                return;
            }
            float loopTime = t;
            if (duration > 0)
            {
                int loop = (int)(t / duration);
                loopTime = t - loop * duration;
                if (loop != loopIndex)
                {
                    // Finish the loop that was left before starting the next one.
                    Apply(duration);
                    loopIndex = loop;
                }
            }
            Apply(loopTime);
            Fire(onUpdate);
        }

        // Back to the start values, keeping the values captured at the first start.
        internal virtual void RewindState()
        {
            if (started)
            {
                Apply(0);
            }
            elapsed = 0;
            loopIndex = 0;
            completed = false;
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                // Reported like any game-code exception; the tween goes on.
                EngineLoop.ReportException(e);
            }
        }

        public void Kill(bool complete = false)
        {
            if (killed)
            {
                return;
            }
            if (complete)
            {
                Complete();
                if (killed)
                {
                    return;
                }
            }
            killed = true;
            isPlaying = false;
            Fire(onKill);
        }

        public void Complete()
        {
            if (killed || completed || loops < 0)
            {
                return;
            }
            Goto(delay + duration * loops);
            if (autoKill && owner == null)
            {
                Kill();
            }
        }

        public void Restart(bool includeDelay = true)
        {
            if (killed)
            {
                return;
            }
            RewindState();
            if (!includeDelay)
            {
                elapsed = delay;
            }
            isPlaying = true;
        }

        internal void Rewind()
        {
            if (killed)
            {
                return;
            }
            RewindState();
            isPlaying = false;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public bool IsPlaying()
        {
            return !killed && isPlaying && !completed;
        }
    }

    public class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float, float> setAt;
        readonly Action setEnd;

        // setAt gets (eased progress, raw time fraction); setEnd writes the exact end value.
        internal Tweener(Object target, float duration, Action startup, Action<float, float> setAt, Action setEnd)
        {
            this.target = target;
            hasTarget = !ReferenceEquals(target, null);
            this.duration = Math.Max(0f, duration);
            this.startup = startup;
            this.setAt = setAt;
            this.setEnd = setEnd;
            ease = DOTween.defaultEaseType;
            DOTween.Add(this);
        }

        internal override void Startup()
        {
            startup?.Invoke();
        }

        internal override void Apply(float loopTime)
        {
            if (duration <= 0 || loopTime >= duration)
            {
                setEnd();
                return;
            }
            float p = loopTime / duration;
            setAt(EaseCurves.Evaluate(ease, p), p);
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();
        readonly List<float> starts = new List<float>();
        float lastTime;

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.Add(this);
        }

        internal void Place(Tween tween, float at)
        {
            DOTween.Remove(tween);
            tween.owner = this;
            tween.isPlaying = true;
            children.Add(tween);
            starts.Add(at);
            duration = Math.Max(duration, at + tween.SpanInSequence);
        }

        internal override void Startup()
        {
        }

        internal override void Apply(float loopTime)
        {
            if (loopTime < lastTime)
            {
                RewindChildren();
            }
            lastTime = loopTime;
            for (int i = 0; i < children.Count; i++)
            {
                if (loopTime >= starts[i])
                {
                    children[i].Goto(Math.Min(loopTime - starts[i], children[i].SpanInSequence));
                }
            }
        }

        void RewindChildren()
        {
            for (int i = children.Count - 1; i >= 0; i--)
            {
                children[i].RewindState();
            }
            lastTime = 0;
        }

        internal override void RewindState()
        {
            RewindChildren();
            elapsed = 0;
            loopIndex = 0;
            completed = false;
        }

        internal override bool TargetGone()
        {
            foreach (Tween child in children)
            {
                if (child.TargetGone())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
