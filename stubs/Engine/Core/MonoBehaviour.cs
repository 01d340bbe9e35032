// Stand-in for the game engine's MonoBehaviour (UnityEngine): the base of game scripts, with
// coroutines (Coroutines.cs) and Invoke/InvokeRepeating timers (Invokes below). Messages such as
// Awake/Start/Update are found by reflection (LifeCycle.cs) and run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = LifeCycle.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null && value == null)
            {
                m = LifeCycle.Find(GetType(), methodName, 1);
            }
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            IEnumerator routine = LifeCycle.Invoke(this, m, args) as IEnumerator;
            return routine == null ? null : Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutines.Stop(this, c => c == routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutines.Stop(this, c => c.Routine == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Coroutines.Stop(this, c => c.MethodName == methodName);
        }

        public void Invoke(string methodName, float time)
        {
            Invokes.Add(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // A repeatRate of zero or less makes a single call here, as Invoke does, whereas Unity
            // throws an exception for a repeat rate that is not above a small positive minimum.
            Invokes.Add(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Invokes.CancelAll(this);
        }

        public void CancelInvoke(string methodName)
        {
            Invokes.Cancel(this, methodName);
        }

        public bool IsInvoking()
        {
            return Invokes.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return Invokes.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    /// <summary>Pending Invoke/InvokeRepeating calls, run by EngineLoop once their (scaled) time comes.</summary>
    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour Target;
            public string Name;
            public MethodInfo Method;
            public double At;
            public double Rate;
            public bool Cancelled;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour target, string name, float delay, float rate)
        {
            MethodInfo m = LifeCycle.Find(target.GetType(), name);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            entries.Add(new Entry { Target = target, Name = name, Method = m, At = Time.timeD + Math.Max(0f, delay), Rate = rate });
        }

        internal static void Cancel(MonoBehaviour target, string name)
        {
            foreach (Entry e in entries)
            {
                if (ReferenceEquals(e.Target, target) && (name == null || e.Name == name))
                {
                    e.Cancelled = true;
                }
            }
            entries.RemoveAll(e => e.Cancelled);
        }

        internal static void CancelAll(MonoBehaviour target)
        {
            Cancel(target, null);
        }

        internal static bool IsInvoking(MonoBehaviour target, string name)
        {
            return entries.Exists(e => !e.Cancelled && ReferenceEquals(e.Target, target) && (name == null || e.Name == name));
        }

        internal static void Run()
        {
            double now = Time.timeD + 1e-6;
            foreach (Entry e in entries.ToArray())
            {
                if (e.Cancelled || e.At > now)
                {
                    continue;
                }
                if (e.Target.IsDestroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (e.Rate > 0)
                {
                    e.At += e.Rate;
                    if (e.At <= now)
                    {
                        e.At = now + e.Rate;    // never more than one call per frame
                    }
                }
                else
                {
                    e.Cancelled = true;
                }
                LifeCycle.Invoke(e.Target, e.Method, null);
            }
            entries.RemoveAll(e => e.Cancelled);
        }

        internal static void Clear()
        {
            entries.Clear();
        }
    }
}
