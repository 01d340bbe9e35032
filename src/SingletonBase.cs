/*
 * Gives each subclass one lazily found component instance, kept on a shared GameObject named
 * GameData.
 */
using UnityEngine;

/// <summary>
/// Unity下单例基类.
/// </summary>
public abstract class SingletonBase<T> : MonoBehaviour where T : SingletonBase<T> {
    protected static T _instance;
    public static T Instance {
        get {
            if (null == _instance) {
                GameObject go = GameObject.Find("GameData");
                // A GameData object created here survives scene loads, while one found in the
                // scene is reused as it is.
                if (null == go) {
                    go = new GameObject("GameData");
                    //不随场景切换而销毁
                    DontDestroyOnLoad(go);
                }
                //实例对象
                _instance = go.GetComponent<T>();
                if (null == _instance) {
                    _instance = go.AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}
