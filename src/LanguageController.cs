using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 语言选择 (content of the dialog opened by SettingViewController): one toggle per language.
/// The choice is saved in PlayerPrefs "SelectLanguage" (1 Chinese, 2 English), which
/// WelcomeController reads at start.
/// </summary>
public class LanguageController : MonoBehaviour
{
    /// <summary>
    /// The dialog holding this picker, closed once a language is chosen.
    /// </summary>
    public AlertView parrent;

    public Toggle chineseToggle;
    public Toggle englishToggle;

    void Start()
    {
        // isOn is set before the listeners are added, so opening the picker changes nothing.
        bool english = SingletonTemplate<GameManager>.Instance.SelectLanguage == GameManager.Language.English;
        if (chineseToggle != null)
        {
            chineseToggle.isOn = !english;
            chineseToggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    OnChineseClick();
                }
            });
        }
        if (englishToggle != null)
        {
            englishToggle.isOn = english;
            englishToggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    OnEnglishClick();
                }
            });
        }
    }

    public void OnChineseClick()
    {
        SetLanguage(GameManager.Language.Chinese);
    }

    public void OnEnglishClick()
    {
        SetLanguage(GameManager.Language.English);
    }

    public void SetLanguage(GameManager.Language language)
    {
        SingletonTemplate<GameManager>.Instance.SelectLanguage = language;
        PlayerPrefs.SetInt("SelectLanguage", (int)language);
        PlayerPrefs.Save();

        if (parrent != null)
        {
            parrent.close();
        }
    }
}
