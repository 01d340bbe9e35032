// Stand-in for the game engine's ScriptableObject (UnityEngine): a data object outside any scene,
// made by CreateInstance (Resources fills loaded ones from JSON).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            System.Reflection.MethodInfo awake = LifeCycle.Find(type, "Awake");
            if (awake != null)
            {
                LifeCycle.Invoke(so, awake, null);
            }
            System.Reflection.MethodInfo onEnable = LifeCycle.Find(type, "OnEnable");
            if (onEnable != null)
            {
                LifeCycle.Invoke(so, onEnable, null);
            }
            return so;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            Type t = TypeFinder.Find(className, typeof(ScriptableObject));
            return t == null ? null : CreateInstance(t);
        }
    }
}
