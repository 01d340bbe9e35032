// Stand-in for the game engine's Physics: rays against enabled colliders' world boxes (nearest hit), and
// trigger contacts. On EngineLoop.OnFrame every pair of enabled colliders on active objects is checked:
// when their world boxes start to overlap, one is a trigger and one has a Rigidbody, OnTriggerEnter(Collider other) is sent
// to the MonoBehaviours of both objects; OnTriggerExit when they stop overlapping.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool queriesHitTriggers { get; set; } = true;

        static readonly HashSet<Pair> s_Touching = new HashSet<Pair>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        // Layers are not modelled: every collider is on the default layer, which every mask the game
        // passes includes.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            float nearest = maxDistance;
            foreach (Collider collider in LiveColliders())
            {
                if (collider.isTrigger && !queriesHitTriggers)
                {
                    continue;
                }
                // The test uses the collider's world-aligned bounds, so a sphere or a rotated box
                // can be hit where its real shape is absent; Unity tests the real shape.
                if (IntersectBox(ray, collider.bounds, out float distance, out Vector3 normal) && distance <= nearest)
                {
                    nearest = distance;
                    found = true;
                    hitInfo = new RaycastHit
                    {
                        point = ray.origin + ray.direction * distance,
                        normal = normal,
                        distance = distance,
                        collider = collider
                    };
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
        }

        // Slab test against a world-aligned box; a ray starting inside hits at distance 0.
        static bool IntersectBox(Ray ray, Bounds box, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            Vector3 min = box.min;
            Vector3 max = box.max;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = ray.origin[axis];
                float d = ray.direction[axis];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < min[axis] || o > max[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[axis] - o) / d;
                float t2 = (max[axis] - o) / d;
                Vector3 n = Vector3.zero;
                n[axis] = d > 0f ? -1f : 1f;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = n;
                }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            if (tMax < 0f)
            {
                return false;
            }
            // Unity's Raycast reports no hit on a collider that contains the ray's origin; here
            // that is a hit at distance 0, its normal facing back along the ray.
            if (tMin < 0f)
            {
                distance = 0f;
                normal = -ray.direction;
                return true;
            }
            distance = tMin;
            return true;
        }

        static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (collider.IsLive && !EngineLoop.IsDestroyDue(collider))
                {
                    list.Add(collider);
                }
            }
            return list;
        }

        // (Re)subscribes the trigger step to the frame loop; removing first keeps one subscription.
        internal static void Hook()
        {
            EngineLoop.OnFrame -= StepTriggers;
            EngineLoop.OnFrame += StepTriggers;
        }

        /// <summary>
        /// Contacts are checked once per frame and OnTriggerStay is never sent; Unity checks them
        /// in its fixed-step physics update and sends OnTriggerStay for each ongoing contact.
        /// </summary>
        static void StepTriggers()
        {
            List<Collider> colliders = LiveColliders();
            var bounds = new Bounds[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                bounds[i] = colliders[i].bounds;
            }

            var now = new HashSet<Pair>();
            var entered = new List<Pair>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    // As in the engine, a trigger contact needs a Rigidbody on one of the two.
                    if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject
                        || (a.attachedRigidbody == null && b.attachedRigidbody == null))
                    {
                        continue;
                    }
                    if (!bounds[i].Intersects(bounds[j]))
                    {
                        continue;
                    }
                    var pair = new Pair(a, b);
                    now.Add(pair);
                    if (!s_Touching.Contains(pair))
                    {
                        entered.Add(pair);
                    }
                }
            }

            var exited = new List<Pair>();
            foreach (Pair pair in s_Touching)
            {
                // A pair whose collider was destroyed or switched off just ends, with no message.
                if (!now.Contains(pair) && pair.A.IsLive && pair.B.IsLive)
                {
                    exited.Add(pair);
                }
            }
            s_Touching.Clear();
            s_Touching.UnionWith(now);

            foreach (Pair pair in entered)
            {
                Send(pair.A, "OnTriggerEnter", pair.B);
                Send(pair.B, "OnTriggerEnter", pair.A);
            }
            foreach (Pair pair in exited)
            {
                Send(pair.A, "OnTriggerExit", pair.B);
                Send(pair.B, "OnTriggerExit", pair.A);
            }
        }

        // Calls the message on every MonoBehaviour of the collider's object (also disabled ones, as in the
        // engine), whatever its access; an exception is logged and the others still run.
        static void Send(Collider self, string message, Collider other)
        {
            if (self == null || other == null)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in self.gameObject.GetComponents<MonoBehaviour>())
            {
                if (behaviour == null)
                {
                    continue;
                }
                MethodInfo method = FindMessage(behaviour.GetType(), message);
                if (method == null)
                {
                    continue;
                }
                try
                {
                    // A message declared to return IEnumerator is only called here, so its body
                    // never runs; Unity starts such a message as a coroutine.
                    method.Invoke(behaviour, method.GetParameters().Length == 1 ? new object[] { other } : null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        static MethodInfo FindMessage(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    if (method.Name != name)
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length == 0 || (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(typeof(Collider))))
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider A;
            public readonly Collider B;

            public Pair(Collider a, Collider b)
            {
                A = a;
                B = b;
            }

            // Either order names the same pair.
            public bool Equals(Pair other)
            {
                return (ReferenceEquals(A, other.A) && ReferenceEquals(B, other.B))
                    || (ReferenceEquals(A, other.B) && ReferenceEquals(B, other.A));
            }

            public override bool Equals(object obj)
            {
                return obj is Pair other && Equals(other);
            }

            public override int GetHashCode()
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(A)
                    ^ System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(B);
            }
        }
    }
}
