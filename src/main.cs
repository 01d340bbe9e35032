/*
 * Starts the app: caps the frame rate at 45, follows the system sleep timeout, sets up audio,
 * keeps every object tagged DontDestroyOnLoad across scenes, then loads the welcome scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// app启动代码
/// </summary>
public class main : MonoBehaviour
{
    void Awake()
    {
        Application.targetFrameRate = 45;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    void Start()
    {

        SingletonTemplate<AudioManager>.Instance.SetupAudio();

        //不销毁标记
        GameObject[] objs = GameObject.FindGameObjectsWithTag("DontDestroyOnLoad");
        foreach (GameObject obj in objs)
        {
            DontDestroyOnLoad(obj);
        }

        //启动游戏
        Setup();
    }

    private void Setup()
    {
        SceneManager.LoadScene("welcome");
    }
}

//end of script
