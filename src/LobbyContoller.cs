/*
 * Handles lobby buttons: most load a scene by name through GameSceneManager, the settings button
 * opens an alert holding the settings prefab, and HandlerEditor does nothing.
 */
using UnityEngine;

using UnityEngine.UI;
using telteNia;
/// <summary>
///	LobbyController
/// </summary>
public class LobbyContoller : MonoBehaviour
{
    public GameObject settingViewPrefab;

    public void HandlerEditor()
    {

    }

    public void HandlerShop()
    {
        GameSceneManager.LoadScene("newShop");
    }

    public void HandlerHandbook()
    {
        GameSceneManager.LoadScene("handbook");
    }

    public void HandlerChest()
    {
        GameSceneManager.LoadScene("chest");
    }

    public void HandlerSetting()
    {
        // The content callback is empty, so the prefab is shown unchanged.
        AlertViewManager.ShowAlertView(LanguageManager.Instance.Get(132)).SetContentView(settingViewPrefab, (obj) =>
        {
        });
    }

    public void HandlerSectionView() {
        GameSceneManager.LoadScene("home");
    }
}
