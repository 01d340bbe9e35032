/*
 * Drives the settings panel. It shows the app version and keeps the music and sound toggles and
 * their icons in step with AudioManager. It also offers language selection, a credits toast and
 * logout. Start sets each toggle's isOn before adding listeners, so the initial values trigger no
 * toast or audio call. After that, each toggle change swaps the icon, shows a localized toast and
 * switches the matching AudioManager setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingViewController : MonoBehaviour
{
    public Text versionLabel;
    public Toggle musicToggle;
    public Toggle audioToggle;
    //Toggle音效开关图片
    public Sprite musicDiabale;
    public Sprite musicNormal;
    public Sprite audioDiabale;
    public Sprite audioNormal;

    public GameObject selectLanguagePrefab;
    AlertView m_LanguageView;
    LanguageController m_languageController;

    // Start is called before the first frame update
    void Start()
    {
        versionLabel.text = "v "+Application.version;
        musicToggle.isOn = SingletonTemplate<AudioManager>.Instance.IsMusicOn();
        audioToggle.isOn = SingletonTemplate<AudioManager>.Instance.IsSoundOn();
        // The icon is the Image at child path "Background/Image" under each toggle, chosen from
        // the current audio state.
        musicToggle.transform.Find("Background/Image").GetComponent<Image>().sprite =SingletonTemplate<AudioManager>.Instance.IsMusicOn()? musicNormal : musicDiabale;
        audioToggle.transform.Find("Background/Image").GetComponent<Image>().sprite = SingletonTemplate<AudioManager>.Instance.IsSoundOn()? audioNormal : audioDiabale;

        musicToggle.onValueChanged.AddListener(delegate(bool isOn) {
            musicToggle.transform.Find("Background/Image").GetComponent<Image>().sprite = isOn ? musicNormal : musicDiabale;
            if (isOn == true)
            {   
                // Toast text comes from LanguageManager by numeric key and is shown on the object
                // named "Canvas".
                AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(62), "Canvas");
                SingletonTemplate<AudioManager>.Instance.SettingPlayMusic();
            }else{
                AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(67), "Canvas");
                SingletonTemplate<AudioManager>.Instance.SettingCloseMusic();
            }
                

        });
        audioToggle.onValueChanged.AddListener(delegate(bool isOn) {
            audioToggle.transform.Find("Background/Image").GetComponent<Image>().sprite = isOn ? audioNormal : audioDiabale;
            if (isOn == true)
            {
                AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(62), "Canvas");
                SingletonTemplate<AudioManager>.Instance.SettingPlaySound();
            }else{
                AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(72), "Canvas");
                SingletonTemplate<AudioManager>.Instance.SettingCloseSound();
            }

        });
    }

    public void OnLanguageClick()
    {
        // Opens an alert titled by key 137 with selectLanguagePrefab as content; the callback
        // captures the prefab's LanguageController.
        m_LanguageView = AlertViewManagerExtension.SetContentView(AlertViewManager.ShowAlertView(SingletonTemplate<LanguageManager>.Instance.Get(137), true, "Canvas"), selectLanguagePrefab, (obj) =>
         {
             m_languageController = obj.GetComponent<LanguageController>();
         });
        // This reads m_languageController right after SetContentView returns, so it needs the
        // callback above to have run already.
        m_languageController.parrent = m_LanguageView;
    }
    public void ProducerList()
    {
        AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(74), "Canvas");
    }

    public void Logout()
    {
        // The welcome scene receives the string "true" as its load argument.
        string logoutToggle = "true";
        telteNia.GameSceneManager.LoadScene("welcome",logoutToggle);
    }
}
