/*
 * Handles the Escape key on a named canvas. The last PopAnimation under that canvas is closed
 * first. With none open, an empty scene field asks to quit the app; otherwise the target scene
 * loads, after a confirmation in the lobby and telteNia scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AndroidBackButton : MonoBehaviour {

	public string scene;
	public string canvas = "Canvas";
	
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			PopAnimation[] pops = GameObject.Find (canvas).GetComponentsInChildren<PopAnimation>();
			// GetComponentsInChildren lists in hierarchy order, so the popup last in the hierarchy
			// is picked.
			PopAnimation popIns = pops.Length > 0 ? pops[pops.Length - 1] : null;
			if (popIns != null) {
				popIns.close ();
			} else {
				if (scene.Length != 0) {
					string name = SceneManager.GetActiveScene ().name;
					// Only these two scenes ask for confirmation before leaving; any other scene
					// loads straight away.
					if (name == "lobby" || name == "telteNia") {
						AlertViewManager.ShowConfirmView (SingletonTemplate<GameManager>.Instance.SelectLanguage == GameManager.Language.Chinese?
							"确认返回?":
							"Confirm return?", delegate {
							telteNia.GameSceneManager.LoadScene (scene);
 						});
					}else{
						telteNia.GameSceneManager.LoadScene (scene);
					}

				} else {
					AlertViewManager.ShowConfirmView (SingletonTemplate<GameManager>.Instance.SelectLanguage == GameManager.Language.Chinese?
						"确认关闭?":
						"Confirm closed?",delegate {
						Application.Quit ();
					}).SetCanvas (canvas);
				}
			}
		}
	}


	void CheckShow  ()
    {
		if (SceneManager.GetActiveScene ().name == "telteNia") {
			AlertViewManager.ShowConfirmView (SingletonTemplate<LanguageManager>.Instance.Get(155), delegate {
				telteNia.GameSceneManager.LoadScene (scene);
			}).SetCanvas ("BlocklyRootCanvas");
			return;
		}
		telteNia.GameSceneManager.LoadScene (scene);
	}
}
