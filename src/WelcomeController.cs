/*
 * Runs the welcome screen: Awake restores the saved language, and Start stops the shared
 * AudioManager, plays or stops this scene's own music, and may open the login dialog before
 * launching the Init coroutine. Init shows the sprite for the current language, waits for language
 * data, initializes the force-update controller and greets a stored user by name. The visitor
 * handler either reuses the stored user or posts to the users endpoint and stores the returned
 * token; both paths end in GameManager.GetUserInfo.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using telteNia;
using Spine.Unity;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WelcomeController : MonoBehaviour
{
    public GameObject loginViewPrefab;
    public Button     continueButton;
    public GameObject settingViewPrefab;
    public Text       Version;

    public SpineController[] m_sprites;
    public string            m_username;
    private bool is_switching;
    public GameObject        UnClick;

    public AudioSource m_audioSource;
    public GameObject  ConsoleView;

    private void Awake()
    {
        int languageIndex = PlayerPrefs.GetInt("SelectLanguage");
        // PlayerPrefs.GetInt returns 0 for a missing key, so a missing or zero value becomes 1
        // before the cast; e.g. with no saved choice the Language value 1 is selected.
        if (languageIndex == 0) languageIndex = 1;
        GameManager.Instance.SelectLanguage = (GameManager.Language) languageIndex;

        CheckAPIDomain();
    }

    // Use this for initialization
    void Start()
    {
        SingletonTemplate<AudioManager>.Instance.stop();
        AudioController();




        is_switching = false;
        // A scene object equal to the string "true" opens the login dialog at once; it is removed
        // first so it acts only once, and is_switching then suppresses the username toast in Init.
        if ((GameSceneManager.GetCurrentSceneObject() as string) == "true")
        {
            GameSceneManager.RemoveSceneObject();
            is_switching = true;
            AlertViewManager.ShowAlertView(LanguageManager.Instance.Get(138)).SetCanClose()
                            .SetContentView(loginViewPrefab, (obj) =>
                             {
                                 LoginViewController loginViewController =
                                     obj.GetComponent<LoginViewController>();
                                 // Same steps as the stored-user branch of OnVistorClick: disable
                                 // continue, relabel it and fetch user info.
                                 loginViewController.LoginSuccess = delegate
                                 {
                                     continueButton.interactable                                = false;
                                     continueButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.Get(152);
                                     GameManager.Instance.GetUserInfo();
                                 };
                             });
        }

        StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        // The index from GameManager must lie within m_sprites, otherwise this line throws before
        // anything else in Init runs.
        m_sprites[GameManager.Instance.LanguageIndex].gameObject.SetActive(true);
        // Yielding the nested coroutine pauses Init until LoadData finishes, so every later step
        // runs after it.
        yield return StartCoroutine(LanguageManager.Instance.LoadData());
        Object.FindObjectOfType<ForceUpdateController>().Init();
        m_username = SingletonTemplate<UserManager>.Instance.username;
        if (!string.IsNullOrEmpty(m_username))
        {
            // The toast appears only for a stored username, when Start did not open the login
            // dialog, and when the device reports some network reachability.
            if (!is_switching && Application.internetReachability != NetworkReachability.NotReachable)
                AlertViewManager.ShowToast(LanguageManager.Instance.Get(81) + m_username);
        }
        else
        {
            // An empty username is turned into null because OnVistorClick tests only for null.
            m_username = null;
        }

        // For an application version of 1.2 this shows V1.2.
        Version.text = "V" + Application.version;
    }

    public void OnVistorClick()
    {
        // UnClick is activated before either branch and is deactivated again only in the request's
        // error callback.
        UnClick.SetActive(true);
        if (m_username != null)
        {
            continueButton.interactable                                = false;
            continueButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.Get(152);
            GameManager.Instance.GetUserInfo();
        }
        else
        {
            // The POST carries no body; its success response must contain a token, which is stored
            // before GetUserInfo is called.
            HttpRequest.Instance.POST("/api/teltenia/users", null, true,
                                      (text) =>
                                      {
                                          Debug.Log(text);
                                          JsonData data = JsonMapper.ToObject(text);
                                          Debug.Log(data["token"].ToString());
                                          SingletonTemplate<UserManager>.Instance.token = (data["token"].ToString());
                                          GameManager.Instance.GetUserInfo();
                                      }, (error,message) =>
                                      {
                                        Debug.Log("error "+error);
                                          UnClick.SetActive(false);
                                      }
                                     );
        }
    }

    public void OnSettingClick()
    {
        AlertViewManager
            .ShowAlertView(LanguageManager.Instance.Get(132))
            .SetContentView(settingViewPrefab, (obj) =>
            {
            });
    }

    public void OnLoginClick()
    {
        AlertViewManager.ShowAlertView(LanguageManager.Instance.Get(138)).SetCanClose()
                        .SetContentView(loginViewPrefab, (obj) =>
                         {
                         });
    }

    #region Audio
    /// <summary>
    /// Plays or stops this scene's own music source according to AudioManager's music setting;
    /// Start calls it right after stopping AudioManager.
    /// </summary>
    public void AudioController()
    {
        if (SingletonTemplate<AudioManager>.Instance.IsMusicOn())
        {
            m_audioSource.Play();
        }
        else
        {
            m_audioSource.Stop();
        }
    }

    #endregion
    public void OnTestClick()
    {
    }
    void CheckAPIDomain()
    {
    }
}
