// Stand-in helper (no engine counterpart): keeps per-component state (events, option lists, animator
// parameters) from being shared between an object and its Instantiate clone, which copies fields
// member by member. The engine serializes such values, so each clone gets its own.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Owned
    {
        static readonly ConditionalWeakTable<object, object> s_Owners = new ConditionalWeakTable<object, object>();

        // Returns field's value for owner. A value first seen is claimed by owner; a value that another
        // component owns (a clone's copied reference) is replaced by make(old), which owner then owns.
        public static T Get<T>(object owner, ref T field, Func<T, T> make) where T : class
        {
            if (field == null)
            {
                field = make(null);
            }
            else if (s_Owners.TryGetValue(field, out object current))
            {
                if (ReferenceEquals(current, owner))
                {
                    return field;
                }
                field = make(field);
            }
            s_Owners.AddOrUpdate(field, owner);
            return field;
        }
    }
}
