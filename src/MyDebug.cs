/*
 * Log has an empty body, so every call to it does nothing.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;

class MyDebug : SingletonTemplate<MyDebug>
{
    public void init()
    {
    }

    public static void Log(object message, int _type=0)
    {
    }
}
