// Stand-in for the game engine's player loop (stand-in specific API, used by tests and the start
// program): one call runs one frame in the engine's order, with a SynchronizationContext that runs
// posted `await` continuations inside the next frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> LiveObjects = new List<GameObject>();
        internal static readonly List<Component> Updaters = new List<Component>();
        internal static readonly List<Component> PendingStarts = new List<Component>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<Func<bool>> frameTasks = new List<Func<bool>>();
        internal static double LevelLoadTime;

        /// <summary>Game seconds per frame (Time.deltaTime at timeScale 1); default 1/45 s.</summary>
        public static float FixedDeltaTime = 1f / 45f;

        /// <summary>Raised once per frame after Updates/coroutines/Invokes/continuations, before LateUpdate.</summary>
        public static event Action OnFrame;

        /// <summary>Raised at the end of Reset, for stand-ins that keep their own state (tweens, requests).</summary>
        public static event Action OnReset;

        /// <summary>The context that queues posted continuations for the next frame.</summary>
        public static readonly FrameSynchronizationContext Context = new FrameSynchronizationContext();

        /// <summary>Exceptions thrown by game code during messages, coroutines, invokes and continuations (logged too).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>True while a frame is running.</summary>
        public static bool InFrame { get; private set; }

        // ---- running frames ----

        public static void Frame()
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Context);
            InFrame = true;
            try
            {
                RunStarts();
                foreach (Component c in Updaters.ToArray())
                {
                    if (c.Started && IsRunning(c))
                    {
                        LifeCycle.Call(c, "Update");
                    }
                }
                Coroutines.RunFrame();
                Invokes.Run();
                Context.Pump();
                RunFrameTasks();
                RaiseOnFrame();
                foreach (Component c in Updaters.ToArray())
                {
                    if (c.Started && IsRunning(c))
                    {
                        LifeCycle.Call(c, "LateUpdate");
                    }
                }
                Coroutines.RunEndOfFrame();
                RunDestroys();
                Time.Advance();
            }
            finally
            {
                InFrame = false;
                // Keep our context on a thread that had none (a console start program); give a
                // test runner's context back.
                if (previous != null && !(previous is FrameSynchronizationContext))
                {
                    SynchronizationContext.SetSynchronizationContext(previous);
                }
            }
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until cond is true (checked before each frame); false if maxFrames ran out.</summary>
        public static bool RunUntil(Func<bool> cond, int maxFrames = 10000, int realMsPerFrame = 0)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (cond())
                {
                    return true;
                }
                Frame();
                if (realMsPerFrame > 0)
                {
                    Thread.Sleep(realMsPerFrame);
                }
            }
            return cond();
        }

        /// <summary>Runs an action with the frame context installed, as if called from inside a frame
        /// (e.g. a test's click whose handler is `async void`, so its continuations come back to frames).</summary>
        public static void Run(Action action)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Context);
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>Destroys every object (DontDestroyOnLoad ones too, with OnDisable/OnDestroy), drops
        /// pending Starts/Invokes/coroutines/destroys/continuations, resets Time, scene "" and caches.</summary>
        public static void Reset()
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Context);
            try
            {
                for (int round = 0; round < 5 && LiveObjects.Count > 0; round++)
                {
                    foreach (GameObject go in LiveObjects.ToArray())
                    {
                        if (!go.IsDestroyed && go.transform.parent == null)
                        {
                            LifeCycle.DestroyNow(go);
                        }
                    }
                }
                foreach (GameObject go in LiveObjects.ToArray())
                {
                    go.IsDestroyed = true;
                    foreach (Component c in go.ComponentList)
                    {
                        c.IsDestroyed = true;
                    }
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            LiveObjects.Clear();
            Updaters.Clear();
            PendingStarts.Clear();
            pendingDestroys.Clear();
            frameTasks.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Context.Clear();
            Resources.ClearCache();
            SceneManagement.SceneManager.ResetScene();
            Time.ResetClock();
            LevelLoadTime = 0;
            Errors.Clear();
            EngineSettings.QuitRequested = false;
            StandInLibs.ResetAll();
            Action handlers = OnReset;
            if (handlers != null)
            {
                foreach (Action h in handlers.GetInvocationList())
                {
                    try
                    {
                        h();
                    }
                    catch (Exception e)
                    {
                        ReportException(e);
                    }
                }
            }
        }

        // ---- internals used by the other Core classes ----

        internal static void Register(GameObject go)
        {
            go.IsLive = true;
            LiveObjects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            go.IsLive = false;
            LiveObjects.Remove(go);
        }

        internal static void RegisterComponent(Component c)
        {
            if (LifeCycle.Has(c.GetType(), "Update") || LifeCycle.Has(c.GetType(), "LateUpdate"))
            {
                Updaters.Add(c);
            }
        }

        internal static void UnregisterComponent(Component c)
        {
            Updaters.Remove(c);
            PendingStarts.Remove(c);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeD + Math.Max(0f, delay)));
        }

        /// <summary>
        /// True when the component, its object or an object above it waits for a Destroy due by the
        /// end of this frame: the engine's physics step only comes after the destroys.
        /// </summary>
        internal static bool IsDestroyDue(Component c)
        {
            double now = Time.timeD + 1e-6;
            foreach (KeyValuePair<Object, double> p in pendingDestroys)
            {
                if (p.Value > now)
                {
                    continue;
                }
                if (ReferenceEquals(p.Key, c))
                {
                    return true;
                }
                for (Transform t = c.transform; t != null; t = t.parent)
                {
                    if (ReferenceEquals(p.Key, t.gameObject))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>Runs step each frame (before OnFrame) until it returns true.</summary>
        internal static void AddFrameTask(Func<bool> step)
        {
            frameTasks.Add(step);
        }

        internal static void ReportException(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        private static bool IsRunning(Component c)
        {
            return !c.IsDestroyed && c.IsEnabledFlag && c.gameObject.activeInHierarchy;
        }

        private static void RunStarts()
        {
            List<Component> waiting = new List<Component>();
            for (int round = 0; round < 20 && PendingStarts.Count > 0; round++)
            {
                Component[] batch = PendingStarts.ToArray();
                PendingStarts.Clear();
                foreach (Component c in batch)
                {
                    if (c.IsDestroyed || c.Started)
                    {
                        c.StartQueued = false;
                        continue;
                    }
                    if (!IsRunning(c))
                    {
                        waiting.Add(c);
                        continue;
                    }
                    c.StartQueued = false;
                    c.Started = true;
                    object result = LifeCycle.Call(c, "Start");
                    System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (routine != null && mb != null && !mb.IsDestroyed)
                    {
                        Coroutines.Start(mb, routine, "Start");
                    }
                }
            }
            PendingStarts.AddRange(waiting);
        }

        private static void RunFrameTasks()
        {
            foreach (Func<bool> task in frameTasks.ToArray())
            {
                bool done;
                try
                {
                    done = task();
                }
                catch (Exception e)
                {
                    ReportException(e);
                    done = true;
                }
                if (done)
                {
                    frameTasks.Remove(task);
                }
            }
        }

        private static void RaiseOnFrame()
        {
            Action handlers = OnFrame;
            if (handlers == null)
            {
                return;
            }
            foreach (Action h in handlers.GetInvocationList())
            {
                try
                {
                    h();
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }
        }

        private static void RunDestroys()
        {
            double now = Time.timeD + 1e-6;
            List<Object> due = new List<Object>();
            pendingDestroys.RemoveAll(p =>
            {
                if (p.Value <= now)
                {
                    due.Add(p.Key);
                    return true;
                }
                return false;
            });
            foreach (Object o in due)
            {
                if (!o.IsDestroyed)
                {
                    LifeCycle.DestroyNow(o);
                }
            }
        }
    }

    /// <summary>Queues posted callbacks (await continuations) and runs them inside the next frame.</summary>
    public sealed class FrameSynchronizationContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            d(state);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>Runs the callbacks queued before this call; ones they post wait for the next frame.</summary>
        internal void Pump()
        {
            int n = queue.Count;
            for (int i = 0; i < n; i++)
            {
                KeyValuePair<SendOrPostCallback, object> item;
                if (!queue.TryDequeue(out item))
                {
                    break;
                }
                try
                {
                    item.Key(item.Value);
                }
                catch (Exception e)
                {
                    EngineLoop.ReportException(e);
                }
            }
        }

        internal void Clear()
        {
            KeyValuePair<SendOrPostCallback, object> item;
            while (queue.TryDequeue(out item))
            {
            }
        }
    }
}
