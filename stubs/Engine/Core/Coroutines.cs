// Stand-in for the game engine's coroutines and yield instructions (UnityEngine): YieldInstruction,
// WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction, Coroutine, AsyncOperation, ResourceRequest, and the scheduler that steps
// them once per frame (EngineLoop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> m_Completed;

        public AsyncOperation()
        {
            allowSceneActivation = true;
        }

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; }

        /// <summary>Raised once finished; a handler added after that is called at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value(this);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove { m_Completed -= value; }
        }

        internal void Finish()
        {
            if (isDone)
            {
                return;
            }
            isDone = true;
            progress = 1f;
            Action<AsyncOperation> handlers = m_Completed;
            m_Completed = null;
            if (handlers != null)
            {
                try
                {
                    handlers(this);
                }
                catch (Exception e)
                {
                    EngineLoop.ReportException(e);
                }
            }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal string MethodName;
        internal object Waiting;          // what it last yielded
        internal double ResumeAt;         // for WaitForSeconds (scaled game time)
        internal Coroutine Child;         // nested IEnumerator run as its own coroutine
        internal readonly List<Coroutine> Waiters = new List<Coroutine>();
        internal bool Done;
        internal int SteppedFrame = -1;

        internal Coroutine()
        {
        }
    }

    /// <summary>All running coroutines, in start order.</summary>
    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.IsDestroyed || !owner.gameObject.activeInHierarchy || !owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { Owner = owner, Routine = routine, MethodName = methodName };
            running.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs the routine to its next yield and records what it waits for.</summary>
        private static void Step(Coroutine co)
        {
            if (co.Done)
            {
                return;
            }
            co.SteppedFrame = EngineLoop.InFrame ? Time.frameCount : -1;
            bool more;
            try
            {
                more = co.Routine.MoveNext();
            }
            catch (Exception e)
            {
                EngineLoop.ReportException(e);
                more = false;
            }
            if (co.Done)
            {
                return;     // stopped from inside itself
            }
            if (!more)
            {
                Finish(co);
                return;
            }
            object y = co.Routine.Current;
            co.Waiting = y;
            co.Child = null;
            if (y is WaitForSeconds)
            {
                co.ResumeAt = Time.timeD + ((WaitForSeconds)y).Seconds;
            }
            else if (y is Coroutine)
            {
                Coroutine other = (Coroutine)y;
                if (!other.Done)
                {
                    other.Waiters.Add(co);
                }
            }
            else if (y is IEnumerator && !(y is CustomYieldInstruction))
            {
                Coroutine child = new Coroutine { Owner = co.Owner, Routine = (IEnumerator)y };
                co.Child = child;
                co.Waiting = child;
                child.Waiters.Add(co);
                running.Add(child);
                Step(child);
            }
        }

        private static void Finish(Coroutine co)
        {
            co.Done = true;
            running.Remove(co);
            foreach (Coroutine w in co.Waiters.ToArray())
            {
                if (!w.Done && ReferenceEquals(w.Waiting, co) && !w.Owner.IsDestroyed)
                {
                    Step(w);    // the engine resumes the waiting coroutine at once
                }
            }
            co.Waiters.Clear();
        }

        private static bool Ready(Coroutine co)
        {
            object y = co.Waiting;
            if (y == null)
            {
                return true;
            }
            if (y is WaitForSeconds)
            {
                return Time.timeD + 1e-6 >= co.ResumeAt;
            }
            if (y is WaitForEndOfFrame)
            {
                return false;
            }
            if (y is Coroutine)
            {
                return ((Coroutine)y).Done;
            }
            if (y is CustomYieldInstruction)
            {
                try
                {
                    return !((CustomYieldInstruction)y).keepWaiting;
                }
                catch (Exception e)
                {
                    EngineLoop.ReportException(e);
                    return true;
                }
            }
            if (y is AsyncOperation)
            {
                return ((AsyncOperation)y).isDone;
            }
            return true;
        }

        /// <summary>The per-frame step of every coroutine whose wait is over.</summary>
        internal static void RunFrame()
        {
            int frame = Time.frameCount;
            foreach (Coroutine co in running.ToArray())
            {
                if (co.Done || co.SteppedFrame == frame || !Ready(co))
                {
                    continue;
                }
                Step(co);
            }
        }

        /// <summary>Resumes the coroutines that yielded WaitForEndOfFrame.</summary>
        internal static void RunEndOfFrame()
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (!co.Done && co.Waiting is WaitForEndOfFrame)
                {
                    Step(co);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (ReferenceEquals(co.Owner, owner) && !co.Done && match(co))
                {
                    Kill(co);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            Stop(owner, c => true);
        }

        private static void Kill(Coroutine co)
        {
            co.Done = true;
            running.Remove(co);
            if (co.Child != null && !co.Child.Done)
            {
                Kill(co.Child);
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in running)
            {
                co.Done = true;
            }
            running.Clear();
        }
    }
}
