/*
 * Wires its Button to a localized confirm dialog on BlocklyRootCanvas. Only confirming loads the
 * home scene; cancelling leaves the scene as it is.
 */
using UnityEngine;
using UnityEngine.UI;
using telteNia;

public class HomeBtn : MonoBehaviour
{
  void Start()  
  {
    this.transform.GetComponent<Button>().onClick.AddListener(LoadNewScene);
  }

  public void LoadNewScene()
  {
    AlertViewManagerExtension.SetCanvas(AlertViewManager.ShowConfirmView(SingletonTemplate<LanguageManager>.Instance.Get(155), () =>
     {
        OnSureClick("home");
     }), "BlocklyRootCanvas");
  }

  private void OnSureClick(string sceneName)
    {
        GameSceneManager.LoadScene(sceneName);
    }
}
