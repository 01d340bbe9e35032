// Stand-in for the game engine's message dispatch (UnityEngine internals): finds Awake/OnEnable/Start/
// Update/... by reflection (any access level, declared in the class or a base) and calls them as the
// engine does on activation, deactivation and destruction. Exceptions are logged, not thrown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives script messages by reflection: Find looks up a method once per type, name and
    /// argument count and caches the result, even a miss. Activate, Propagate and DestroyNow keep
    /// the per-component flags (Awoken, EnabledSent, StartQueued, IsDestroyed) so that Awake,
    /// OnEnable, OnDisable and OnDestroy each fire in the engine's order. They also put first Start
    /// calls in EngineLoop.PendingStarts.
    /// </summary>
    internal static class LifeCycle
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most derived instance method of that name taking no arguments (or argCount arguments).</summary>
        internal static MethodInfo Find(Type type, string name, int argCount = 0)
        {
            var key = (type, name, argCount);
            MethodInfo found;
            if (cache.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            cache[key] = found;
            return found;
        }

        /// <summary>Sends a message to every live component on an active object (e.g. OnApplicationQuit).</summary>
        internal static void Broadcast(string name, object value)
        {
            foreach (GameObject go in EngineLoop.LiveObjects.ToArray())
            {
                if (go.IsDestroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.ComponentList.ToArray())
                {
                    if (!c.IsDestroyed && c is MonoBehaviour)
                    {
                        Send(c, name, value);
                    }
                }
            }
        }

        internal static bool Has(Type type, string name)
        {
            return Find(type, name) != null;
        }

        /// <summary>Calls a message if the component has it; returns what it returned.</summary>
        internal static object Call(Component c, string name)
        {
            MethodInfo m = Find(c.GetType(), name);
            return m == null ? null : Invoke(c, m, null);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                EngineLoop.ReportException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                EngineLoop.ReportException(e);
            }
            return null;
        }

        /// <summary>SendMessage: calls name(value) or name() on the component; true when it has one.</summary>
        internal static bool Send(Component c, string name, object value)
        {
            MethodInfo m = Find(c.GetType(), name, 1);
            if (m != null)
            {
                Invoke(c, m, new[] { value });
                return true;
            }
            m = Find(c.GetType(), name, 0);
            if (m != null)
            {
                Invoke(c, m, null);
                return true;
            }
            return false;
        }

        /// <summary>The component's object is (now) active in hierarchy: Awake once, then OnEnable if enabled.</summary>
        internal static void Activate(Component c)
        {
            GameObject go = c.gameObject;
            if (c.IsDestroyed || !go.IsLive || !go.activeInHierarchy)
            {
                return;
            }
            if (!c.Awoken)
            {
                c.Awoken = true;
                Call(c, "Awake");
                if (c.IsDestroyed || !go.activeInHierarchy)
                {
                    return;
                }
            }
            if (c.IsEnabledFlag && !c.EnabledSent)
            {
                c.EnabledSent = true;
                Call(c, "OnEnable");
                if (!c.Started && !c.StartQueued && !c.IsDestroyed)
                {
                    c.StartQueued = true;
                    EngineLoop.PendingStarts.Add(c);
                }
            }
        }

        internal static void SendDisable(Component c)
        {
            if (c.EnabledSent)
            {
                c.EnabledSent = false;
                Call(c, "OnDisable");
            }
        }

        /// <summary>go's activeInHierarchy changed to active: walk its tree and send the messages.</summary>
        internal static void Propagate(GameObject go, bool active)
        {
            if (go.IsDestroyed || !go.IsLive)
            {
                return;
            }
            foreach (Component c in go.ComponentList.ToArray())
            {
                if (active && !go.activeInHierarchy)
                {
                    return;     // a message deactivated it again
                }
                if (active)
                {
                    Activate(c);
                }
                else
                {
                    SendDisable(c);
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        Coroutines.StopAll(mb);
                    }
                }
            }
            if (active && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Transform child in go.transform.ChildList.ToArray())
            {
                if (child.gameObject.activeSelf && !child.IsDestroyed)
                {
                    Propagate(child.gameObject, active);
                }
            }
        }

        // ---- destroy ----

        internal static void DestroyNow(Object obj)
        {
            if (obj.IsDestroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if ((object)c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
                    return;
                }
                if (c.gameObject.activeInHierarchy)
                {
                    SendDisable(c);
                }
                FinishComponent(c, true);
                c.gameObject.ComponentList.Remove(c);
                return;
            }
            obj.IsDestroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            Collect(go, tree);
            // OnDisable goes to every active object in the tree before any OnDestroy, and
            // OnDestroy is sent only to components that have had Awake.
            if (go.IsLive && go.activeInHierarchy)
            {
                foreach (GameObject g in tree)
                {
                    if (g.activeInHierarchy)
                    {
                        foreach (Component c in g.ComponentList.ToArray())
                        {
                            SendDisable(c);
                        }
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.ComponentList.ToArray())
                {
                    FinishComponent(c, g.IsLive);
                }
            }
            Transform parent = go.transform.parent;
            if (parent != null)
            {
                parent.ChildList.Remove(go.transform);
            }
            foreach (GameObject g in tree)
            {
                g.IsDestroyed = true;
                EngineLoop.Unregister(g);
            }
        }

        private static void FinishComponent(Component c, bool live)
        {
            if (c.IsDestroyed)
            {
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Coroutines.StopAll(mb);
                Invokes.CancelAll(mb);
            }
            if (live && c.Awoken)
            {
                Call(c, "OnDestroy");
            }
            c.IsDestroyed = true;
            EngineLoop.UnregisterComponent(c);
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.ChildList)
            {
                Collect(child.gameObject, into);
            }
        }
    }
}
