/*
 * Gives each manager subclass one shared instance. The first Instance access finds or creates a
 * GameObject named "Singleton", kept across scene loads, and reuses or adds the T component there.
 */
using UnityEngine;

public abstract class SingletonTemplate<T> : MonoBehaviour where T : SingletonTemplate<T>
{
    protected static T _instance;

    public static T Instance
    {
        get
        {
            if (null == _instance)
            {
                GameObject go = GameObject.Find("Singleton");
                if (null == go)
                {
                    go = new GameObject("Singleton");
                    DontDestroyOnLoad(go);
                }

                _instance = go.GetComponent<T>();

                if (null == _instance)
                {
                    _instance = go.AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}
